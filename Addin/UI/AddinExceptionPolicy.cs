using System;
using Addin.Logic;
using Addin.Resources;
using Utils;
using Utils.Logging;
using Op = Addin.Resources.MH.Op;
using Res = Addin.Resources.MH.Res;

namespace Addin.UI
{
    /// <summary>
    /// Reports failures of the add-in's start, task pane set-up and shutdown: logged, then shown
    /// as an error.
    /// </summary>
    public sealed class AddinExceptionPolicy
    {
        readonly IUserInteractionController uic;

        public AddinExceptionPolicy(IUserInteractionController uic)
        {
            this.uic = uic;
        }

        public void HandleException(Op operation, Exception exception)
        {
            Logger.WriteErrorFormat(LogSource.PRIROVAN, "Exception during '{0}': {1}", operation, exception);
            // The wrapping exception only names the stage; the cause is its inner exception.
            string message = exception.InnerException == null
                ? exception.Message : exception.Message + " " + exception.InnerException.Message;
            uic.ShowError(MH.GetMessage(operation, Res.CannotPerform, RtfHelper.FormatPath(message), true));
        }
    }
}
