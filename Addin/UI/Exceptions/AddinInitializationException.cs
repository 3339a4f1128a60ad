/*
 * Reports a failure while initializing the addin, with a fixed culture-invariant message and the
 * cause kept as the inner exception.
 */
namespace Addin.UI.Exceptions
{
	using System;
	using System.Globalization;
	using Addin.Logic.Exceptions;
	public class AddinInitializationException : UnwantedException
	{
		public AddinInitializationException(Exception innerException)
			: base(string.Format(CultureInfo.InvariantCulture, "Cannot initialize addin."), innerException)
		{ }
	}
}
