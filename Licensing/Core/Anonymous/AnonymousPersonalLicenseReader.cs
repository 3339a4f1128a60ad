/*
 * Parses the 49-digit body of an anonymous personal license into its id, update expiration date,
 * generation date and generating software version, using the same layout as the corporate format.
 */
using System;
using System.Text.RegularExpressions;
using Licensing.Core.Helpers;
using SolbeRa.Utils;

namespace Licensing.Core.Anonymous
{
    internal class AnonymousPersonalLicenseReader : ILicenseReader
    {
        /// <summary>
        /// Digit groups in order: id 7, update expiration year 4, month 2, day 2, generation year
        /// 4, month 2, day 2, version parts 3, 3, 3 and 7, then 10.
        /// </summary>
        internal const string LicenseStringPattern =
            @"^(\d{7})(\d{4})([0-1]\d)([0-3]\d)(\d{4})([0-1]\d)([0-3]\d)(\d{3})(\d{3})(\d{3})(\d{7})(\d{10})$";

        public ILicenseStruct Read(string license)
        {
            if (!new Regex(LicenseStringPattern).IsMatch(license))
                throw new UnsupportedLicenseFormatException();

            // Only InvalidValueException from parsing is converted; the regex match above already
            // guarantees every group is present and made of digits.
            try
            {
                // Index 0 holds the empty text before the whole-string match, so the captured
                // groups start at index 1.
                string[] splittedLicense = new Regex(LicenseStringPattern).Split(license);
                var parserHelper = new ParserHelper();
                int id = parserHelper.ParseInt(splittedLicense[1]);
                DateTime updateExpirationDate = parserHelper.GetDate(splittedLicense[2], splittedLicense[3],
                                                                     splittedLicense[4]);
                DateTime generationDate = parserHelper.GetDate(splittedLicense[5], splittedLicense[6],
                                                               splittedLicense[7]);
                Version generationSoftwareVersion = parserHelper.GetVersion(splittedLicense[8], splittedLicense[9],
                                                                            splittedLicense[10], splittedLicense[11]);
                return new AnonymousPersonalLicenseStruct
                    {
                        Id = id,
                        UpdateExpirationDate = updateExpirationDate,
                        GenerationDate = generationDate,
                        GenerationSoftwareVersion = generationSoftwareVersion
                    };
            }
            catch (InvalidValueException e)
            {
                // Wraps the parser's InvalidValueException so format problems and bad values
                // surface as one exception type.
                throw new UnsupportedLicenseFormatException(e);
            }
        }
    }
}
