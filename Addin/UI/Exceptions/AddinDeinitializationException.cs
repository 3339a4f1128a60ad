/*
 * Reports a failure while deinitializing the addin, with a fixed culture-invariant message and the
 * cause kept as the inner exception.
 */
namespace Addin.UI.Exceptions
{
	using System;
	using System.Globalization;
	using Addin.Logic.Exceptions;
	public class AddinDeinitializationException : UnwantedException
	{	
		public AddinDeinitializationException(Exception innerException)
			: base(string.Format(CultureInfo.InvariantCulture, "Cannot deinitialize addin correctly."), innerException)
		{ }
	}
}
