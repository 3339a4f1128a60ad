/*
 * Exception type for license failures, with a custom, default, or wrapping message.
 */
using System;
namespace Licensing
{
	public class LicenseException : Exception
	{
		public LicenseException(string message)
			: base(message) { }

		/// <summary>
		/// Without arguments it uses a fixed default message.
		/// </summary>
		public LicenseException()
			: this("Incorrect license!") { }

		public LicenseException(string message, Exception inner)
			: base(message, inner) { }

	}
}
