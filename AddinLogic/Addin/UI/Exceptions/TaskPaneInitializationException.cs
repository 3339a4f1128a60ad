/*
 * Exception for a task pane that fails to set up. It either wraps the underlying cause under a
 * fixed message or carries a message from the caller.
 */
using System;
using System.Globalization;
using Addin.Logic.Exceptions;

namespace Addin.UI.Exceptions
{
	public class TaskPaneInitializationException : UnwantedException
	{
		public TaskPaneInitializationException(Exception innerException) 
			: base(string.Format(CultureInfo.InvariantCulture,
								"Cannot initialize TaskPane."), innerException)
		{
		}

		public TaskPaneInitializationException(string message)
			: base(message)
		{
		}
	}
}
