/*
 * Turns exceptions raised by ribbon and task pane operations into user feedback. HandleException
 * tries the expected cases first: a quit request closes the application, and a not-allowed
 * operation shows a license warning. Anything else is shown as an error with the exception
 * message.
 */
using System;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Resources;
using Utils;
using Utils.Logging;
using Op = Addin.Resources.MH.Op;
using Res = Addin.Resources.MH.Res;

namespace Addin.UI
{
    public sealed class PrirovanRibbonAndTaskpaneExceptionPolicy : IDisposable
    {
        readonly IUserInteractionController uic;
        IApplicationWrapper application;

        public PrirovanRibbonAndTaskpaneExceptionPolicy(IUserInteractionController uic, IApplicationWrapper application)
        {
            this.uic = uic;
            this.application = application;
        }

        public void HandleException(Op operation, Exception exception)
        {
            if (HandleExpectedExceptions(operation, exception))
            {
                return;
            }
            HandleUnexpectedExceptions(operation, exception);
        }

        bool HandleExpectedExceptions(Op operation, Exception exception)
        {
            // Every exception is logged here first, so one that is not handled below is logged a
            // second time as unexpected.
            Logger.WriteErrorFormat(LogSource.UI, "Expected exception during '{0}': {1}", operation, exception);
            if (exception is OperationInterruptedWithQuitException)
            {
                application.SafeQuit();
                return true;
            }
            if (exception is OperationNotAllowedException)
            {
                uic.ShowWarning(MH.GetMessage(operation, Res.CannotPerform, @"There is no valid license available. Please obtain a new one and register it to proceed."));
                return true;
            }
            return false;
        }

        void HandleUnexpectedExceptions(Op operation, Exception exception)
        {
            Logger.WriteErrorFormat(LogSource.UI, "Unexpected exception during '{0}': {1}", operation, exception);
            // For an error from the worker thread, the inner exception's message is shown; a null
            // inner exception yields an empty message.
            if (exception is ThreadExecutionException)
            {
                exception = exception.InnerException;
            }
            uic.ShowError(MH.GetMessage(operation, Res.CannotPerform, RtfHelper.FormatPath(exception == null ? string.Empty : exception.Message), true));
        }

        /// <summary>
        /// Only the application reference is released; the interaction controller is kept.
        /// </summary>
        public void Dispose()
        {
            application = null;
        }
    }
}
