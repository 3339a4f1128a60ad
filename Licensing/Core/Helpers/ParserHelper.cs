/*
 * Converts the digit strings cut out of a license key into typed values: integers, a four-part
 * Version, a DateTime and a LicenseType. Each value is range-checked through DateTimeVersionHelper
 * before the Version or DateTime constructor runs, so bad input fails with the helper's exception
 * rather than the framework's. Unparseable text raises InvalidNumberException from ParseInt.
 */
using System;
using SolbeRa.Utils;
namespace Licensing.Core.Helpers 
{
    internal class ParserHelper
    {
        internal Version GetVersion(string majorVerString, string minorVerString, string buildVerString, string revisionVerString)
        {
            int major = ParseInt(majorVerString);
            int minor = ParseInt(minorVerString);
            int build = ParseInt(buildVerString);
            int revision = ParseInt(revisionVerString);

            DateTimeVersionHelper versionHelper = new DateTimeVersionHelper();
            versionHelper.EnsureVersionIsValid(major, minor, build, revision);
            // Built only after validation; all four parts are set, so Build and Revision are never
            // -1 here.
            Version licenseVersion = new Version(major, minor, build, revision);
            return licenseVersion;
        }

        internal DateTime GetDate(string yearString, string monthString, string dayString)
        {
            int year = ParseInt(yearString);
            int month = ParseInt(monthString);
            int day = ParseInt(dayString);
            DateTimeVersionHelper versionHelper = new DateTimeVersionHelper();
            versionHelper.EnsureDateIsValid(year, month, day);
            // The result has DateTimeKind.Unspecified, and callers treat it as a UTC calendar day.
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Scans the enum's defined values for the parsed number. A number with no matching member
        /// yields LicenseType.Unknown instead of an exception, while non-numeric text still throws
        /// from ParseInt.
        /// </summary>
        internal LicenseType ParseLicenseType(string typeString)
        {
            int licenseTypeInt = ParseInt(typeString);
            var enumValues = Enum.GetValues(typeof(LicenseType));
            foreach (int licenseType in enumValues)
            {
                if (licenseType == licenseTypeInt)
                {
                    return (LicenseType)licenseType;
                }
            }
            return LicenseType.Unknown;
        }

        internal int ParseInt(string intString)
        {
            int result;
            // Leading zeros from the padded key fields parse normally: "08" gives 8.
            if (!int.TryParse(intString, out result))
            {
                throw new InvalidNumberException();
            }
            return result;
        }
    }
}
