/*
 * Shows a running command's progress and then its result. Every update from the worker goes
 * through Post. Two flags decide what a close does: stopping is set by Stop and finished by
 * SetControlsProgressFinished. OnFormClosing uses them to let the close pass silently, refuse it,
 * or let it pass and raise CloseClick. The buttons only raise the view's events, except Close,
 * which closes the form and so goes through the same closing check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.Views;
using Utils;

namespace Addin.UI.Forms
{
    /// <summary>
    /// Progress of a running command: the files it touches, then its result. The command runs on
    /// another thread, so the updates are posted to the form's thread. While the command runs the
    /// form closes only through Stop; once it has finished the user closes it.
    /// </summary>
    public class WaitForm : FormBase, IWaitView
    {
        /// <summary>
        /// A CancelClick subscriber may set Cancel to leave the cancel button enabled and the
        /// status text unchanged.
        /// </summary>
        public event CancelEventHandler CancelClick;
        /// <summary>
        /// Any Cancel flag a SafeQuitClick subscriber sets is never read back.
        /// </summary>
        public event CancelEventHandler SafeQuitClick;
        public event EventHandler CloseClick;
        public event EventHandler DetailsClick;
        public event EventHandler OpenFolderClick;

        private readonly Label statusLabel;
        private readonly ListBox fileList;
        private readonly RichTextBox resultText;
        private readonly Button cancelButton;
        private readonly Button quitButton;
        private readonly Button detailsButton;
        private readonly Button openFolderButton;
        private readonly Button closeButton;
        /// <summary>
        /// Both flags are written only inside posted delegates, so they are set on the form's
        /// thread before OnFormClosing reads them there.
        /// </summary>
        private bool finished;
        private bool stopping;

        public WaitForm()
        {
            Text = ProductInfo.ProductShortName;
            ClientSize = new Size(560, 300);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            // The Fill box is added before the Top-docked list and label, and WinForms docks
            // later-added controls first, so the box takes only the space they leave.
            resultText = new RichTextBox();
            resultText.Name = "resultText";
            resultText.Dock = DockStyle.Fill;
            resultText.ReadOnly = true;
            Controls.Add(resultText);
            fileList = new ListBox();
            fileList.Name = "fileList";
            fileList.Dock = DockStyle.Top;
            Controls.Add(fileList);
            statusLabel = ViewLayout.AddLabel(this, "statusLabel", DockStyle.Top);
            statusLabel.Text = "Processing...";

            FlowLayoutPanel row = ViewLayout.AddButtonRow(this);
            // Close runs OnFormClosing, which raises CloseClick once the command has finished;
            // until then the button stays disabled.
            closeButton = ViewLayout.AddButton(row, "closeButton", "C&lose", (s, e) => Close());
            cancelButton = ViewLayout.AddButton(row, "cancelButton", "&Cancel", OnCancelClick);
            quitButton = ViewLayout.AddButton(row, "quitButton", "&Quit Application", OnQuitClick);
            detailsButton = ViewLayout.AddButton(row, "detailsButton", "&Details", (s, e) => ViewLayout.Raise(this, DetailsClick));
            openFolderButton = ViewLayout.AddButton(row, "openFolderButton", "&Open Folder", (s, e) => ViewLayout.Raise(this, OpenFolderClick));
            // These three become usable only in SetControlsProgressFinished.
            closeButton.Enabled = false;
            detailsButton.Enabled = false;
            openFolderButton.Enabled = false;
            FormClosing += OnFormClosing;
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            if (CancelClick != null)
            {
                CancelClick(this, args);
            }
            // With no subscriber Cancel stays false, so the button is still disabled and the label
            // still changes.
            if (!args.Cancel)
            {
                cancelButton.Enabled = false;
                statusLabel.Text = "Cancelling...";
            }
        }

        private void OnQuitClick(object sender, EventArgs e)
        {
            if (SafeQuitClick != null)
            {
                SafeQuitClick(this, new CancelEventArgs());
            }
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // A close started by Stop passes without raising CloseClick.
            if (stopping)
            {
                return;
            }
            // Before the finish every close is refused, the title-bar button and Alt+F4 included.
            if (!finished)
            {
                e.Cancel = true;
                return;
            }
            ViewLayout.Raise(this, CloseClick);
        }

        /// <summary>
        /// Posted rather than sent, so a worker holding a lock never waits for this thread.
        /// </summary>
        private void Post(MethodInvoker action)
        {
            // Updates that arrive after the form is disposed are dropped.
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                // On the form's own thread the action runs at once, before Post returns.
                action();
            }
        }

        public void Execute(IWin32Window parent)
        {
            ViewLayout.ShowDialogOnce(this, parent);
        }

        public void Stop()
        {
            Post(delegate
            {
                // The flag is set in the same posted call as Close, so OnFormClosing already sees
                // it.
                stopping = true;
                Close();
            });
        }

        public void UpdateFileStatus(string path, string status)
        {
            Post(delegate
            {
                statusLabel.Text = string.Format(global::Resources.UIResources.ProcessingMessageFormat, path);
                // Each entry is the status, a tab, then the path; entries are only appended, never
                // cleared.
                fileList.Items.Add(string.Format("{0}\t{1}", status, path));
            });
        }

        public void SetCommandResult(CommandResult result)
        {
            // The plain message is turned into RTF before it is shown in the read-only box.
            Post(delegate { resultText.Rtf = RtfHelper.WrapTextToRtf(result.Message); });
        }

        public void SetControlsProgressFinished(StatusReport report)
        {
            Post(delegate
            {
                // From now on a close is let through and raises CloseClick instead of being
                // refused.
                finished = true;
                statusLabel.Text = report.HasErrors ? "Finished with errors." : "Finished.";
                cancelButton.Enabled = false;
                quitButton.Enabled = false;
                closeButton.Enabled = true;
                detailsButton.Enabled = true;
                // Open Folder is offered only when the report carries an execution path.
                openFolderButton.Enabled = report.ExecutionPath != null;
                // Enter now presses Close, and the focus moves there too.
                AcceptButton = closeButton;
                closeButton.Focus();
            });
        }
    }
}
