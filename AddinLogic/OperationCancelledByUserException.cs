/*
 * Exception with no message or data, marking a cancelled operation.
 */
using System;

namespace Addin.Logic
{
    public class OperationCancelledByUserException : Exception
    {
        public OperationCancelledByUserException()
        { }
    }
}
