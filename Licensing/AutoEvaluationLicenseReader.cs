/*
 * Turns a 32-digit auto-evaluation key back into a license record. The digits are the expiry date
 * as yyyyMMdd, the generation date as yyyyMMdd, then three 3-digit version parts and a 7-digit
 * revision. The regex only checks the digit layout, for example months 00 to 19, so ParserHelper
 * does the real range checks on the date and version values.
 */
using System.Text.RegularExpressions;
using Licensing.Core.Helpers;
using SolbeRa.Licensing.Common;
using SolbeRa.Utils;
namespace Licensing
{
    internal class AutoEvaluationLicenseReader : ILicenseReader
    {
        /// <summary>
        /// Ten capture groups: expiry year, month and day, generation year, month and day, major,
        /// minor, build, revision.
        /// </summary>
        internal const string LicenseStringPattern =
            @"^(\d{4})([0-1]\d)([0-3]\d)" +
            @"(\d{4})([0-1]\d)([0-3]\d)" +
            @"(\d{3})(\d{3})(\d{3})(\d{7})$";

        public ILicenseStruct Read(string license)
        {
            // A key that does not match the layout is rejected before any parsing.
            if (!new Regex(LicenseStringPattern).IsMatch(license))
            {
                throw new UnsupportedLicenseFormatException();
            }
            try
            {
                // Splitting on a pattern with capture groups returns the captures between the
                // empty text before and after the match, so index 0 is empty and the groups sit at
                // indexes 1 to 10.
                var licenseParts = new Regex(LicenseStringPattern).Split(license);
                var parser = new ParserHelper();
                var expirationDate = parser.GetDate(licenseParts[1], licenseParts[2], licenseParts[3]);
                var generationDate = parser.GetDate(licenseParts[4], licenseParts[5], licenseParts[6]);
                var version = parser.GetVersion(licenseParts[7], licenseParts[8], licenseParts[9], licenseParts[10]);

                return new AutoEvaluationLicenseStruct
                {
                    ExpirationDate = expirationDate,
                    GenerationDate = generationDate,
                    GenerationSoftwareVersion = version,
                };
            }
            catch (InvalidValueException exception)
            {
                // Value-range failures are rewrapped so callers only need to handle the format
                // exception.
                throw new UnsupportedLicenseFormatException(exception);
            }
        }
    }
}
