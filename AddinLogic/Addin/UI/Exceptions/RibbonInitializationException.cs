/*
 * Exception for a ribbon that fails to set up. It either wraps the underlying cause under a fixed
 * message or carries a message from the caller.
 */
using System;
using System.Globalization;
using Addin.Logic.Exceptions;

namespace Addin.UI.Exceptions
{
	public class RibbonInitializationException : UnwantedException
	{
		public RibbonInitializationException(Exception innerException) 
			: base(string.Format(CultureInfo.InvariantCulture,
								"Cannot initialize ribbon."), innerException)
		{
		}

		public RibbonInitializationException(string message)
			: base(message)
		{
		}
	}
}
