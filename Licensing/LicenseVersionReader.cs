/*
 * Reads the version header of a full license string: the first four characters are Base64, and the
 * rest is the license body.
 */
using System.Text.RegularExpressions;
using Licensing.Core;

namespace Licensing
{
    class LicenseVersionReader
    {
        internal const string LicenseWithVersionRegex = @"^(.{4})(.*)$";

        public ILicenseVersionStruct ReadLicenseWithVersion(string licenseWithVersion)
        {
            if (!new Regex(LicenseWithVersionRegex).IsMatch(licenseWithVersion))
                throw new UnsupportedLicenseFormatException();
            string[] splittedLicense = new Regex(LicenseWithVersionRegex).Split(licenseWithVersion);
            // A whole-string match splits into an empty string, the header, the body and another
            // empty string.
            if (splittedLicense.Length != 4)
                throw new UnsupportedLicenseFormatException();
            var base64Converter = new Base64Converter();
            byte[] bytesWith64 = base64Converter.ConvertFromBase64(splittedLicense[1]);
            // Four Base64 characters decode to at most three bytes. Byte 0 is the version number,
            // and byte 1 sets the flag only when it equals 1.
            return new LicenseVersionStruct(bytesWith64[0],
                                            bytesWith64[1]==(byte)1,
                                            splittedLicense[2]);
        }
    }
}
