using System;

namespace Addin.Logic.Exceptions
{
    /// <summary>
    /// Base of the failures the add-in reports to the user as errors (initialization of the add-in,
    /// its ribbon or task pane); the inner exception holds the cause.
    /// </summary>
    public class UnwantedException : Exception
    {
        public UnwantedException(string message)
            : base(message)
        {
        }

        public UnwantedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
