/*
 * Splits a decoded license string into a two-digit license type and the body after it. Text
 * without that prefix, or whose prefix parses to LicenseType.Unknown, throws
 * UnsupportedLicenseFormatException.
 */
using System;
using System.Text.RegularExpressions;
using Licensing.Core.Helpers;
using Utils.Exceptions;

namespace Licensing.Core
{
    public class LicenseTypeReader
    {
        internal const string LicenseStringPattern = @"^(\d{2})(.*)$";

        public ILicenseTypeStruct ReadLicenseTypeFromLicenseString(string licenseWithTypeString)
        {
            if (!new Regex(LicenseStringPattern).IsMatch(licenseWithTypeString))
                throw new UnsupportedLicenseFormatException();

            string[] splittedLicenseWithType = new Regex(LicenseStringPattern).Split(licenseWithTypeString);
            // A whole-string match splits into four parts: for "02abc" they are "", "02", "abc"
            // and "".
            if (splittedLicenseWithType.Length != 4)
                throw new UnsupportedLicenseFormatException();
            LicenseType licenseType = new ParserHelper().ParseLicenseType(splittedLicenseWithType[1]);
            // Two digits that ParserHelper maps to Unknown are treated as a format error, like a
            // missing prefix.
            if (licenseType == LicenseType.Unknown)
                throw new UnsupportedLicenseFormatException();
            return new LicenseWithTypeStruct(licenseType, splittedLicenseWithType[2]);
        }

    }
}
