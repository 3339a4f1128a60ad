/*
 * Runs one wait view at a time and keeps the current command's result and report alongside it.
 * Show creates the view through the factory, wires its buttons to events and handlers, and
 * executes it. Results, progress lines and the final report are written into the view under
 * syncObj. Closing through CloseDialog or the view's close button clears the view and resets the
 * result so the next command starts empty. The Details and Open Folder handlers read the stored
 * result, and a confirmed quit sets the Quitting flag for the caller to check.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.Views;
using Addin.UI.Forms;
using Utils;
using Utils.Logging;
using Utils.Win32;

namespace Addin.UI
{
    public class WaitViewController
    {
        /// <summary>
        /// Holds the controller's lock from construction until Dispose, so callers can test IsShown
        /// and act on the view without it being closed under the lock in between. Because
        /// Monitor.Exit must run on the thread that entered, the object has to be disposed on the
        /// thread that created it. IsShown reports on the view passed in at creation, and is false
        /// when that was null.
        /// </summary>
        internal class IsShownMonitor : IIsShownMonitor
        {
            private readonly IWaitView waitView;
            private readonly Object syncObj;

            public IsShownMonitor(Object syncObj, IWaitView waitView)
            {
                this.syncObj = syncObj;
                this.waitView = waitView;
                Monitor.Enter(syncObj);
            }

            #region IIsShownMonitor Members

            public void Dispose()
            {
                Monitor.Exit(syncObj);
            }

            public bool IsShown
            {
                get { return waitView != null && ((IView)waitView).Visible; }
            }

            #endregion
        }

        public interface IIsShownMonitor : IDisposable
        {
            bool IsShown { get; }
        }

        private readonly IViewFactory viewFactory;
        private readonly Win32CachingWindowGetter win32CachingWindowGetter;
        private readonly IUserInteractionController uic;
        /// <summary>
        /// Handle of the last shown wait view that implements IWin32Window; GetWin32Window returns
        /// it for use as a dialog owner.
        /// </summary>
        private Hwnd waitWindow;

        public event EventHandler Cancelled;

        public event EventHandler Shown;

        /// <summary>
        /// Guards the clearing of waitView and result on close, and the progress, result and report
        /// writes into the view.
        /// </summary>
        private readonly Object syncObj = new Object();
        private IWaitView waitView;
        private Boolean quitting;
        /// <summary>
        /// Outcome and report of the current command; its default value means no result yet, and it
        /// is restored when the view is closed.
        /// </summary>
        private CommandResult result;

        public WaitViewController(IViewFactory factory, Win32CachingWindowGetter win32CachingWindowGetter, IUserInteractionController uic)
        {
            viewFactory = factory;
            this.win32CachingWindowGetter = win32CachingWindowGetter;
            this.uic = uic;
        }

        public Boolean Quitting
        {
            get { return quitting; }
        }

        /// <summary>
        /// Any answer other than Yes cancels the quit request through e.Cancel and keeps the view
        /// open. On Yes, the flag is set before the view is closed, so ShowProgress can throw once
        /// Show returns.
        /// </summary>
        private void OnSafeQuitClick(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult result = uic.ShowQuestion(
                "Are you sure you want to quit application?" + Environment.NewLine +
                "Open documents will be closed. All changes will be automatically saved.");

            if (result != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            // quit in any case!
            quitting = true;
            CloseDialog();
        }

        private void CloseDialog()
        {
            // The view is stopped before the field is cleared, and resetting the result lets the
            // next command record its first result again.
            lock (syncObj)
            {
                if (waitView != null)
                {
                    waitView.Stop();
                    waitView = null;
                    this.result = default(CommandResult);
                }
                else
                {
                    Logger.WriteWarning(LogSource.UIController, "Attempt to call WaitViewController.CloseDialog when waitForm = null.");
                }
            }
        }

        public IIsShownMonitor GetIsShownMonitor()
        {
            return new IsShownMonitor(syncObj, waitView);
        }

        public void Show()
        {
            // Each call replaces the current view reference with a new view from the factory.
            this.waitView = this.viewFactory.CreateWaitView();

            // Only a view that is an IWin32Window yields a handle; otherwise waitWindow keeps its
            // earlier value.
            if (this.waitView is IWin32Window)
            {
                this.waitWindow = new Hwnd(((IWin32Window)this.waitView).Handle);
            }

            waitView.Shown += ((
                                   e,
                                   ea) =>
                                   {
                                       EventHandler tmp = Shown;
                                       if (tmp != null)
                                       {
                                           tmp(this, EventArgs.Empty);
                                       }
                                   });
            waitView.CancelClick += ((
                                         e,
                                         ea) =>
                                         {
                                             EventHandler tmp = Cancelled;
                                             if (tmp != null)
                                             {
                                                 tmp(this, EventArgs.Empty);
                                             }
                                         });
            // All handlers are attached before Execute, so events raised while the view runs are
            // handled.
            waitView.SafeQuitClick += OnSafeQuitClick;
            waitView.OpenFolderClick += OnOpenFolderClick;
            waitView.DetailsClick += OnDetailsClick;
            waitView.CloseClick += ((
                                        e,
                                        ea) =>
                                        {
                                            // Closing from the window clears the view under
                                            // syncObj, without going through CloseDialog.
                                            lock (syncObj)
                                            {
                                                waitView = null;
                                                result = default(CommandResult);
                                            }
                                        });
            // The view is owned by the window from the caching getter.
            waitView.Execute(win32CachingWindowGetter.GetWin32Window());
        }

        public void Hide()
        {
            CloseDialog();
        }

        public void ProgressFinished(StatusReport report)
        {
            lock (syncObj)
            {
                if (waitView != null)
                {
                    // The report is stored only while a view is open; the Details and Open Folder
                    // handlers read it from result.
                    result.Report = report;
                    waitView.SetControlsProgressFinished(report);
                }
                else
                {
                    Logger.WriteWarning(
                        LogSource.UIController, "Attempt to call WaitViewController.ProgressFinished when waitForm = null.");
                }
            }
        }

        public IWin32Window GetWin32Window()
        {
            lock (syncObj)
            {
                // Returns null until Show has captured a handle.
                return waitWindow;
            }
        }

        public void UpdateProgressStatus(NotificationArgs args)
        {
            lock (syncObj)
            {
                // A notification after the view closed has nowhere to go.
                if (waitView != null)
                    waitView.UpdateFileStatus(args.FileName, OperationStatusHelper.GetStatusString(args.Status));
            }
        }

        //NOTE: we set the result only if no result have arrived.
        public bool SetCommandStatusResult(CommandResultEnum commandResult, string message)
        {
            // The result is kept under syncObj, the lock that resets it when the view closes.
            lock (syncObj)
            {
                // The default result value Unknown means "no result yet". Any other value blocks
                // later results until the view closes or is hidden.
                if (result.Result != CommandResultEnum.Unknown)
                {
                    return false;
                }
                result.Result = commandResult;
                result.Message = message;
                // With no view open, the result is still recorded but not displayed.
                if (this.waitView != null)
                    this.waitView.SetCommandResult(result);
            }
            return true;
        }

        private void OnDetailsClick(Object sender, EventArgs e)
        {
            try
            {
                // The report is built from the result as it stands at click time.
                string report = GenerateDetailedRtfReport();
                RtfForm form = new RtfForm(
                    "Details",
                    "Copy To C&lipboard",
                    null,
                    report,
                    RtfHelper.StripRtfToPlainText(report),
                    RtfFormBaseResult.Cancel){CancelButtonText = "&Close"};
                // Button1 is the copy action, and the clipboard receives plain text rather than
                // RTF.
                if (form.Execute(GetWin32Window())== RtfFormBaseResult.Button1)
                {
                    Clipboard.SetText(RtfHelper.StripRtfToPlainText(report));
                }
            }
            catch (Exception ex)
            {
                // Failures are passed to UIExceptionPolicy instead of escaping the click handler.
                UIExceptionPolicy.HandleException(ex);
            }
        }

        private string GenerateDetailedRtfReport()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The layout is the message, a blank line, the execution path, a blank line, then one
            // log line per operation. For example, two OperationLog entries give two bold status
            // lines, each followed by a tab and the italic path.
            sb.AppendFormat("{0}\\line ", result.Message);
            sb.Append(@"\line ");

            // A null ExecutionPath is shown as Autodetect.
            sb.AppendFormat(@"\b Execution path:{0}\b0 \i {1} \i0 \line ",
                            '\t',
                            (result.Report.ExecutionPath == null? "Autodetect" : RtfHelper.FormatPath(result.Report.ExecutionPath)));
            sb.Append(@"\line ");
            sb.Append(@"\b Command execution log:\b0 \line ");

            for (Int32 i = 0; i < result.Report.OperationLog.Count; i++)
            {
                // When GetStatusString returns null for a status, the line is labeled Service
                // Action.
                sb.AppendFormat(@"\b {0}\b0 {1} \i {2} \i0 \line ",
                    OperationStatusHelper.GetStatusString(result.Report.OperationLog[i].Status) ?? "Service Action",
                    '\t',
                    RtfHelper.FormatPath(result.Report.OperationLog[i].Path));
            }

            return RtfHelper.WrapTextToRtf(sb.ToString());
        }

        private void OnOpenFolderClick(Object sender, EventArgs e)
        {
            try
            {
                // Starts the execution path with empty arguments, and any exception goes to
                // UIExceptionPolicy.
                Utils.Processes.ProcessHelper.Run(result.Report.ExecutionPath, string.Empty);
            }
            catch (Exception exception)
            {
                UIExceptionPolicy.HandleException(exception);
            }
        }
    }
}
