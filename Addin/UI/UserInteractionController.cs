/*
 * Presents every user-facing prompt and message, and forwards command progress to a single wait
 * view owned by a WaitViewController created in the constructor. Info, warning and error messages
 * go into that wait view as the command's result while it is visible and no result has been
 * recorded yet. Otherwise they fall back to a plain message box. The choice dialogs build an
 * RtfForm from an RTF text plus its plain-text copy and run it over the window from
 * Win32CachingWindowGetter. They then turn the pressed button into a domain value, sometimes after
 * a Yes/No/Cancel confirmation. Message boxes are owned by the wait window when there is one, else
 * by the cached window.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.Views;
using Addin.UI.Forms;
using Resources;
using Utils;
using Utils.Logging;
using Utils.Processes;
using Utils.Win32;

namespace Addin.UI
{
    public class UserInteractionController : IUserInteractionController
    {
        /// <summary>
        /// Source of all views and of plain message and question boxes; it is the only constructor
        /// argument checked for null.
        /// </summary>
        private readonly IViewFactory viewFactory;
        private readonly Win32CachingWindowGetter win32CachingWindowGetter;
        /// <summary>
        /// Created once in the constructor and kept for the object's lifetime; progress display,
        /// hiding, the final report and the Show* messages all go through it.
        /// </summary>
        private WaitViewController waitViewController;

        public UserInteractionController(IViewFactory viewFactory, Win32CachingWindowGetter win32CachingWindowGetter)
        {
            if (viewFactory == null)
            {
                throw new ArgumentNullException("viewFactory");
            }

            this.viewFactory = viewFactory;
            this.win32CachingWindowGetter = win32CachingWindowGetter;
            // Runs in the constructor so the ProgressCancelled and ProgressShown relays are wired
            // before the first ShowProgress can raise them.
            InitWaitViewController();
        }

        #region IUserInteractionController Members

        /// <summary>
        /// Raised when the user presses Cancel in the wait view, relayed with this controller as
        /// sender.
        /// </summary>
        public event EventHandler ProgressCancelled;

        /// <summary>
        /// Raised when the wait view reports it was shown, relayed with this controller as sender.
        /// </summary>
        public event EventHandler ProgressShown;

        public void ShowInfo(string message)
        {
            // The monitor holds the wait controller's lock until the using block ends, so the
            // visibility check and the result write act on the same view. SetCommandStatusResult
            // takes the same lock again on this thread, which Monitor allows because it is
            // reentrant.
            using (WaitViewController.IIsShownMonitor shown = waitViewController.GetIsShownMonitor())
            {
                if (shown.IsShown)
                {
                    // Returns false when a result is already recorded. Example: ShowInfo("a")
                    // during a command records Success, and a later ShowInfo("b") finds a result
                    // already set, so "b" is shown in a message box instead.
                    bool result = waitViewController.SetCommandStatusResult(CommandResultEnum.Success, message);
                    if (result)
                    {
                        return;
                    }
                }
                // Reached when no wait view is visible or it already holds a result; RTF markup is
                // removed because the message box shows plain text.
                ShowMessage(RtfHelper.StripRtfToPlainText(message), UserMessageLevel.Info);
            }
        }

        /// <summary>
        /// Follows the same path as ShowInfo with a Warning result and icon.
        /// </summary>
        public void ShowWarning(string message)
        {
            using (WaitViewController.IIsShownMonitor shown = waitViewController.GetIsShownMonitor())
            {
                if (shown.IsShown)
                {
                    bool result = waitViewController.SetCommandStatusResult(CommandResultEnum.Warning, message);
                    if (result)
                    {
                        return;
                    }
                }
                ShowMessage(RtfHelper.StripRtfToPlainText(message), UserMessageLevel.Warning);
            }
        }

        /// <summary>
        /// Follows the same path as ShowInfo with an Error result and icon. An error arriving after
        /// a warning was recorded still ends in a message box, since only the first result is kept.
        /// </summary>
        public void ShowError(string message)
        {
            using (WaitViewController.IIsShownMonitor shown = waitViewController.GetIsShownMonitor())
            {
                if (shown.IsShown)
                {
                    bool result = waitViewController.SetCommandStatusResult(CommandResultEnum.Error, message);
                    if (result)
                    {
                        return;
                    }
                }
                ShowMessage(RtfHelper.StripRtfToPlainText(message), UserMessageLevel.Error);
            }
        }

        /// <summary>
        /// Both resolve options are confirmed by a second Yes/No/Cancel question. Any answer but
        /// Yes, including Cancel, turns into ResolveConflictMode.None.
        /// </summary>
        public ResolveConflictMode ChooseResolveConflictMode()
        {
            // The same RTF text is passed twice: wrapped into an RTF document for display, and
            // stripped to plain text.
            RtfForm form =
                new RtfForm(
                    "Conflicting changes detected!",
                    "Use &Repository Document",
                    "Use &Local Document",
                    RtfHelper.WrapTextToRtf("A conflict occurred during Subversion operation. Choose one of the following alternatives to resolve it." +
                                   @"\line \line \b Use Repository Document\b0  to discard your local changes and replace the document with its newest version from the repository." +
                                   @"\line \b Use Local Document\b0  to keep your local changes and discard newest changes" +
                                   @" of the document in the repository." +
                                   @"\line \b Cancel\b0  to resolve conflict later." +
                                   @"\line \line SolbeRa Resolve Conflict Guide: http://www.svn-addin.example/resolveconflict.html"),
                    RtfHelper.StripRtfToPlainText("A conflict occurred during Subversion operation. Choose one of the following alternatives to resolve it." +
                                   @"\line \line \b Use Repository Document\b0  to discard your local changes and replace the document with its newest version from the repository." +
                                   @"\line \b Use Local Document\b0  to keep your local changes and discard newest changes" +
                                   @" of the document in the repository." +
                                   @"\line \b Cancel\b0  to resolve conflict later." +
                                   @"\line \line SolbeRa Resolve Conflict Guide: http://www.svn-addin.example/resolveconflict.html"),
                    RtfFormBaseResult.Button1);

            RtfFormBaseResult result = form.Execute(win32CachingWindowGetter.GetWin32Window());
            // Button1 maps to the repository copy and Button2 to the local copy, each only after
            // the confirmation question is answered Yes.
            switch (result)
            {
                case RtfFormBaseResult.Button1:
                    if (DialogResult.Yes != ShowQuestion(
                                                string.Format(
                                                    UIResources.ConfirmationUseRepositoryDocumentFormat,
                                                    Environment.NewLine)))
                    {
                        return ResolveConflictMode.None;
                    }
                    return ResolveConflictMode.UseRepository;
                case RtfFormBaseResult.Button2:
                    if (DialogResult.Yes != ShowQuestion(
                                                string.Format(
                                                    UIResources.ConfirmationUseLocalDocumentFormat,
                                                    Environment.NewLine)))
                    {
                        return ResolveConflictMode.None;
                    }
                    return ResolveConflictMode.UseLocal;
                case RtfFormBaseResult.Cancel:
                // Unknown counts as Cancel, as in ShowRichQuestion: the form was closed without a
                // button choice.
                case RtfFormBaseResult.Unknown:
                    return ResolveConflictMode.None;
                default:
                    // Any other value of the result enum raises an exception rather than producing
                    // a mode.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Reports the choice through both out parameters. Button1 gives setNeedsLock and getLock
        /// true, Button2 gives setNeedsLock true and getLock false, and Cancel or any other result
        /// gives both false. Both are assigned on every path, so callers need no defaults.
        /// </summary>
        public void ChooseSetNeedsLock(out bool setNeedsLock, out bool getLock)
        {
            RtfForm form =
                new RtfForm(
                    "Setting 'Needs Lock' Property",
                    "Set 'Needs Lock' and &Get Lock",
                    "Set '&Needs Lock' Only",
                    RtfHelper.WrapTextToRtf(
                        @"'Needs Lock' property manages Subversion 'svn:needs-lock' property for the document to prevent modification conflicts. When it is set and there is no Subversion lock for the document Microsoft Office opens it as \i read-only\i0 ." +
                        @"\line \line Press \b 'Set Needs Lock and Get Lock'\b0  button if you want to edit the document at the moment." +
                        @"\line Press \b 'Set Needs Lock Only'\b0  button to read document or edit it later." +
                        @"\line Press \b 'Cancel'\b0 button to do nothing." +
                        @"\line \line {\cf1 Don't forget to execute \b 'Commit'\b0  command after you changed a property.}" +
                        @"\line SolbeRa Using Locks Guide: http://www.svn-addin.example/locking.html" +
                        @"\line "),
                    RtfHelper.StripRtfToPlainText(
                        @"'Needs Lock' property manages Subversion 'svn:needs-lock' property for the document to prevent modification conflicts. When it is set and there is no Subversion lock for the document Microsoft Office opens it as \i read-only\i0 ." +
                        @"\line \line Press \b 'Set Needs Lock and Get Lock'\b0  button if you want to edit the document at the moment." +
                        @"\line Press \b 'Set Needs Lock Only'\b0  button to read document or edit it later." +
                        @"\line Press \b 'Cancel'\b0 button to do nothing." +
                        @"\line \line {\cf1 Don't forget to execute \b 'Commit'\b0  command after you changed a property.}" +
                        @"\line SolbeRa Using Locks Guide: http://www.svn-addin.example/locking.html" +
                        @"\line "),
                    RtfFormBaseResult.Button2);

            RtfFormBaseResult result = form.Execute(win32CachingWindowGetter.GetWin32Window());

            setNeedsLock = result == RtfFormBaseResult.Button1 || result == RtfFormBaseResult.Button2;
            getLock = result == RtfFormBaseResult.Button1;
        }

        /// <summary>
        /// Returns true only when Button1 was pressed; Cancel, Unknown or any other result returns
        /// false.
        /// </summary>
        public bool ChooseClearNeedsLock()
        {
            RtfForm form =
                new RtfForm(
                    "Clearing 'Needs Lock' Property",
                    "Clear 'Needs Lock'",
                    null,
                    RtfHelper.WrapTextToRtf(
                        @"'Needs Lock' property manages Subversion 'svn:needs-lock' property for the document to prevent modification conflicts. When it set and there is no Subversion lock for the document Microsoft Office opens it as \i read-only\i0 ." +
                        @"\line \line Press \b 'Clear Needs Lock'\b0  if you want to clear the property for the document." +
                        @"\line Press \b 'Cancel'\b0  to leave everything intact." +
                        @"\line \line {\cf1 Don't forget to execute \b 'Commit'\b0  command after you changed a property.}" +
                        @"\line SolbeRa Using Locks Guide: http://www.svn-addin.example/locking.html" +
                        @"\line "),
                    RtfHelper.StripRtfToPlainText(
                        @"'Needs Lock' property manages Subversion 'svn:needs-lock' property for the document to prevent modification conflicts. When it set and there is no Subversion lock for the document Microsoft Office opens it as \i read-only\i0 ." +
                        @"\line \line Press \b 'Clear Needs Lock'\b0  if you want to clear the property for the document." +
                        @"\line Press \b 'Cancel'\b0  to leave everything intact." +
                        @"\line \line {\cf1 Don't forget to execute \b 'Commit'\b0  command after you changed a property.}" +
                        @"\line SolbeRa Using Locks Guide: http://www.svn-addin.example/locking.html" +
                        @"\line "),
                    RtfFormBaseResult.Button1);

            RtfFormBaseResult result = form.Execute(win32CachingWindowGetter.GetWin32Window());

            return result == RtfFormBaseResult.Button1;
        }

        /// <summary>
        /// Progress notifications are dropped while no wait view is visible, and the check and the
        /// forward happen under the same lock.
        /// </summary>
        public void UpdateProgressStatus(NotificationArgs args)
        {
            using (WaitViewController.IIsShownMonitor shown = waitViewController.GetIsShownMonitor())
            {
                if (shown.IsShown)
                {
                    waitViewController.UpdateProgressStatus(args);
                }
            }
        }

        public void ShowAbout()
        {
            // All handlers are attached before Execute, so clicks made while the dialog runs reach
            // them.
            IAboutView view = viewFactory.CreateAboutView();
            // OK stops the dialog through its IView interface. The other buttons open web pages or
            // the register dialog and do not stop the about view.
            view.OkClick += ((sender, args) => ((IView)sender).Stop());
            view.MailtoSupportClick += ((sender, args) => ProcessHelper.Run("http://www.svn-addin.example/feedback.html", ""));
            view.GotoWebsiteClick += ((sender, args) => ProcessHelper.Run("http://www.svn-addin.example", ""));
            view.BuyClick += ((sender, args) => ProcessHelper.Run("http://www.svn-addin.example/buy.html", ""));
            view.RegisterKeyClick += ((sender, args) => ShowRegister());

            view.Execute(win32CachingWindowGetter.GetWin32Window());
        }

        public void ShowRegister()
        {
            // Cancel stops the dialog, while Buy opens a page and does not stop it.
            IRegisterView view = viewFactory.CreateRegisterView();
            view.OkClick += ((sender, args) =>
                                 {
                                 });
            view.BuyClick += ((sender, args) => ProcessHelper.Run("http://www.svn-addin.example/buy.html", ""));
            view.CancelClick += ((sender, args) => ((IView)sender).Stop());
            view.Execute(win32CachingWindowGetter.GetWin32Window());
        }

        public void ShowSendFeedback()
        {
            ProcessHelper.Run("http://www.svn-addin.example/feedback.html", "");
        }

        public DialogResult ShowQuestion(string question)
        {
            // Always offers Yes, No and Cancel, so callers that test for DialogResult.Yes treat
            // both No and Cancel as a refusal. The owner comes from GetCurrentOwner, so a question
            // raised during a command sits over the wait window.
            return viewFactory.ShowQuestion(GetCurrentOwner(), question, MessageBoxButtons.YesNoCancel);
        }

        public RichQuestionResult ShowRichQuestion(
            string header, string rtfText, string button1Text, string button2Text)
        {
            // The caller passes an RTF fragment, not a whole document; it is wrapped for display
            // and also stripped to plain text.
            RtfForm form =
                new RtfForm(
                    header,
                    button1Text,
                    button2Text,
                    RtfHelper.WrapTextToRtf(rtfText),
                    RtfHelper.StripRtfToPlainText(rtfText),
                    RtfFormBaseResult.Button1);

            RtfFormBaseResult result = form.Execute(win32CachingWindowGetter.GetWin32Window());
            // Cancel and Unknown both map to CancelPressed, so closing the form without choosing
            // counts as cancelling.
            switch (result)
            {
                case RtfFormBaseResult.Button1:
                    return RichQuestionResult.Button1Pressed;
                case RtfFormBaseResult.Button2:
                    return RichQuestionResult.Button2Pressed;
                case RtfFormBaseResult.Cancel:
                case RtfFormBaseResult.Unknown:
                    return RichQuestionResult.CancelPressed;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void HideProgress()
        {
            // Closes the wait view and clears its recorded result; with no view open it only logs
            // a warning.
            waitViewController.Hide();
        }

        public void SetProgressFinished(StatusReport report)
        {
            // Attaches the final report to the wait view's result, which the Details and Open
            // Folder buttons read later.
            waitViewController.ProgressFinished(report);
        }

        public void ShowProgress()
        {
            // Creates and runs a new wait view on each call.
            waitViewController.Show();
            // Quitting is set only when the user confirms the quit question from the wait view.
            // The exception tells the caller to abandon the operation instead of continuing after
            // Show returns.
            if (waitViewController.Quitting)
            {
                throw new OperationInterruptedWithQuitException();
            }
        }

        #endregion

        private void InitWaitViewController()
        {
            // Passes this controller in so the wait view's quit confirmation goes through
            // ShowQuestion here, owned by the wait window.
            waitViewController = new WaitViewController(viewFactory, win32CachingWindowGetter, this);
            waitViewController.Cancelled += ((
                                                 e,
                                                 ea) =>
                                                 {
                                                     // Copying the handler into a local before the null
                                                     // check keeps an unsubscribe between the check and
                                                     // the call from causing a call on null.
                                                     EventHandler tmp = ProgressCancelled;
                                                     if (tmp != null)
                                                     {
                                                         tmp(this, EventArgs.Empty);
                                                     }
                                                 });
            waitViewController.Shown += ((
                                             e,
                                             ea) =>
                                             {
                                                 EventHandler tmp = ProgressShown;
                                                 if (tmp != null)
                                                 {
                                                     tmp(this, EventArgs.Empty);
                                                 }
                                             });
        }
        
        private void ShowMessage(string message, UserMessageLevel level)
        {
            try
            {
                // A Win32Exception from the owned box is logged and the message is shown again
                // with no owner, so it still reaches the user. Any other exception is logged and
                // rethrown.
                viewFactory.ShowMessage(GetCurrentOwner(), message, level);
            }
            catch (Win32Exception ex)
            {
                Logger.WriteException(LogSource.UI, ex);
                viewFactory.ShowMessage(null, message, level);
            }
            catch (Exception ex)
            {
                Logger.WriteException(LogSource.UI, ex);
                throw;
            }
        }

        private IWin32Window GetCurrentOwner()
        {
            // Prefers the wait window handle, which is non-null once a wait view implementing
            // IWin32Window has been shown, and otherwise uses the window from the caching getter.
            return waitViewController.GetWin32Window() ?? win32CachingWindowGetter.GetWin32Window();
        }
    }
}
