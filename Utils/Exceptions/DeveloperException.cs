/*
 * Exception whose message always starts with "Internal Error: ", built from plain text or a format
 * string.
 */
using System;

namespace Utils.Exceptions
{
    public class DeveloperException : Exception
    {
        public DeveloperException(string message)
            : base(string.Format("Internal Error: {0}", message))
        {
        }

        /// <summary>
        /// Formats first and then adds the prefix, so braces in the result are kept as they are.
        /// </summary>
        public DeveloperException(string messageFormat, params object[] args)
            : this(string.Format(messageFormat, args))
        {
        }
    }
}
