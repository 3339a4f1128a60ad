using System;

namespace Addin.Setup.CustomActions.Exceptions
{
    /// <summary>
    /// Describes an exception that occurs when the installer cannot run CasPol.exe
    /// </summary>
    public sealed class CasPolExecutionException : Exception
    {
        /// <summary>
        /// Carries the underlying failure as the inner exception for diagnosis.
        /// </summary>
        public CasPolExecutionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
