/*
 * Licensing exception for malformed license data. It wraps Base64 decoding errors and version
 * range errors.
 */
using System;

namespace Licensing
{
	public class UnsupportedLicenseFormatException : LicenseException
	{
		public UnsupportedLicenseFormatException(): this(null)
		{
		}

    public UnsupportedLicenseFormatException(Exception inner)
			: base("Unsupported license format!", inner)
		{
		}
	}
}
