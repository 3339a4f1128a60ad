/*
 * Sends UI exceptions and formatted error messages to the logger under the UI source.
 */
using System;
using Addin.Logic.Exceptions;
using Utils.Logging;

namespace Addin.Logic
{
	public static class UIExceptionPolicy
	{
	    public static void HandleException(Exception exception)
		{
			Logger.WriteException(LogSource.UI, exception);
		}

	    public static void HandleErrorFormat(string format, params object[] args)
		{
			Logger.WriteErrorFormat(LogSource.UI, format, args);
		}
	}
}
