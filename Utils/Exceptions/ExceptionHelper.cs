/*
 * Builds one text from an exception and its chain of inner exceptions, outermost message first.
 */
using System;
using System.Text;

namespace Utils.Exceptions
{
    public static class ExceptionHelper
    {
        public static string GetFullExceptionMessage(Exception exception)
        {
            StringBuilder output = new StringBuilder(exception.Message);
            var innerExc = exception.InnerException;
            int length = exception.Message.Length;
            while(innerExc != null)
            {
                output.AppendLine();
                // The dash rule is as long as the previous message, so "Outer" (5 characters) is
                // followed by "-----" before the inner message.
                output.AppendLine(new string('-', length));
                output.AppendFormat("{0}", innerExc.Message);
                length = innerExc.Message.Length;
                innerExc = innerExc.InnerException;
            }
            return output.ToString();
        }
    }
}
