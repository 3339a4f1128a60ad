/*
 * Builds a license string by putting a Base64 header in front of the body. The header holds the
 * format version and the auto-evaluation flag.
 */
using System;
using SolbeRa.Utils;

namespace Licensing
{
	public class LicenseVersionWriter
	{
    internal const string LicenseWithVersionFormat = "{0}{1}";
    internal const int MaxVersionValue = 99;

		public string WriteLicenseWithVersion(LicenseVersionStruct versionStruct)
		{
			try
			{
				// A range failure here shows up as InvalidValueException, which is rethrown below
				// as a format exception.
				new DateTimeVersionHelper().EnsureNumberIsInRange(versionStruct.Version, MaxVersionValue);
        // The two bytes always encode to a 4-character header. For example, version 2 with the
        // auto flag set gives the bytes {2, 1}, which encode to "AgE=".
        byte[] arrToConvert = new byte[2];
        arrToConvert[0] = (byte)versionStruct.Version;
        arrToConvert[1] = (byte)(versionStruct.IsAutoEvaluation ? 1 : 0);
        string licenseHeader = new Base64Converter().ConvertToBase64(arrToConvert);

        return string.Format(LicenseWithVersionFormat, licenseHeader,
					versionStruct.LicenseBody);
			}
			catch (InvalidValueException invalEx)
			{
				throw new UnsupportedLicenseFormatException(invalEx);
			}
		}
	}
}
