/*
 * Wraps the framework Base64 routines so that malformed input is rethrown as the licensing format
 * exception.
 */
using System;

namespace Licensing
{
  public class Base64Converter
	{
		public string ConvertToBase64(byte[] byteArray)
		{
			return Convert.ToBase64String(byteArray);
		}

		public byte[] ConvertFromBase64(string base64String)
		{
			try
			{
				return Convert.FromBase64String(base64String);
			}
			catch (FormatException formatEx)
			{
				// The original FormatException is kept as the inner exception.
				throw new UnsupportedLicenseFormatException(formatEx);
			}
		}
	}
}
