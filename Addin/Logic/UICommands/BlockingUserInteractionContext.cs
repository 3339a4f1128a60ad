using System;
using System.Threading;
using System.Windows.Forms;
using Addin.UI;

namespace Addin.Logic.UICommands
{
    /// <summary>
    /// Runs a command on a worker thread while the context's progress view is shown, and returns
    /// when the view has closed and the command has ended. An exception of the command closes the
    /// view and comes back wrapped in ThreadExecutionException.
    /// </summary>
    public sealed class BlockingUserInteractionContext : IUserInteractionContext
    {
        private readonly IOperationContext oc;
        private bool isDisposed;

        public BlockingUserInteractionContext(IOperationContext oc)
        {
            this.oc = oc;
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public void Execute(InvokeDelegate action)
        {
            Exception error = null;
            Thread worker = new Thread(delegate()
            {
                try
                {
                    action();
                    oc.Uic.SetProgressFinished(oc.StatusWatcher.GetReport(oc.GetOperationPath()));
                }
                catch (Exception ex)
                {
                    error = ex;
                    oc.Uic.HideProgress();
                }
            });
            worker.SetApartmentState(ApartmentState.STA);
            worker.IsBackground = true;
            // The command starts once the view is on screen, so its first messages find it shown.
            EventHandler start = null;
            start = delegate
            {
                oc.Uic.ProgressShown -= start;
                worker.Start();
            };
            oc.Uic.ProgressShown += start;
            try
            {
                oc.Uic.ShowProgress();
            }
            finally
            {
                oc.Uic.ProgressShown -= start;
                // The view can close before the command ends (it hides itself on success, or the
                // user quits); messages the command still sends to this thread are handled meanwhile.
                while (worker.IsAlive && !worker.Join(20))
                {
                    Application.DoEvents();
                }
            }
            if (error != null)
            {
                throw new ThreadExecutionException(error);
            }
        }

        public void Dispose()
        {
            isDisposed = true;
        }
    }
}
