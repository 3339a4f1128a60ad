/*
 * Licensing exception with a fixed bad-signature message. The parameterless constructor passes a
 * null inner exception.
 */
using System;

namespace Licensing
{
	public class InvalidSignatureException : LicenseException
	{
		public InvalidSignatureException() : this(null)
		{
		}

		public InvalidSignatureException(Exception ex)
			: base("Invalid license key signature!", ex)
		{
		}
	}
}
