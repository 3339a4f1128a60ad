/*
 * Exception types that the ribbon and task pane exception policy singles out: the first makes it
 * quit the application, and the second wraps a worker-thread error whose inner message is shown.
 */
using System;
using Utils.Win32;

namespace Addin.UI
{
    public class OperationInterruptedWithQuitException : Exception
    {
        public OperationInterruptedWithQuitException()
        {
        }
    }

    public class ThreadExecutionException : Exception
    {
        public ThreadExecutionException(Exception innerException)
            : base("Error during executing operation in the separate thread.", innerException)
        {
        }
    }
}
