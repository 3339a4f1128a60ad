/*
 * Puts the license type number, as two digits, in front of a license body.
 */
using System;

namespace Licensing
{
	public class LicenseTypeWriter
	{
		internal const string LicenseWithTypeFormat = "{0:00}{1}";
		internal const int MaxTypeValue = 99;

		public string WriteLicenseWithType(LicenseType licenseType, string licenseBody)
		{
			// Unknown and any value above 99 are rejected, because they would not fit the
			// two-digit prefix.
			if ((licenseType == LicenseType.Unknown) || ((int)licenseType > MaxTypeValue))
			{
				throw new ArgumentOutOfRangeException("licenseType");
			}

			// For example, AnonymousPersonal (3) with the body "abc" gives "03abc".
			return string.Format(LicenseWithTypeFormat, (int)licenseType,
				licenseBody);
		}
	}
}
