/*
 * Runs the add-in's svn commands (Commit, Update, Update document folder and Merge from) against
 * real local repositories built by AddinHarness, and checks the outcome with svn log, cat, info
 * and status. Each test's answer function presses buttons by name or text. Progress recognises the
 * progress view, waits for it to report Finished, stores its result text in result and closes it.
 * progressView holds that view so a timer handler can press its Cancel button.
 * WithVersionedDocuments sets or removes the My Versioned Documents registry value for one test
 * and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Addin.Tests
{
    public sealed class CommitUpdateTests : AddinHarness
    {
        private string Svn(params string[] args)
        {
            // Fails the test if svn exits with a non-zero code.
            return Run("svn", args);
        }

        [Theory]
        [InlineData("word", "report.docx", "Added the summary.")]
        [InlineData("excel", "budget.xlsx", null)]
        public void CommitsWithTheTypedCommentOrTheDefaultOne(string hostName, string name, string comment)
        {
            string document = CommittedDocument(name);
            // Changes the working file so the commit has something to send.
            File.AppendAllText(document, " changed");
            Load(hostName);
            Open(document);
            // The comment is typed through the combo box's onChange. With null nothing is typed,
            // and the add-in's default "No comment." is expected.
            if (comment != null) Callback("cbComments", "onChange", comment);
            answer = Progress;

            Callback("btnCommit", "onAction");

            Assert.StartsWith("'Commit' operation completed successfully.", result);
            // The HEAD log entry, in XML, must carry the comment as its msg element.
            Assert.Contains("<msg>" + (comment ?? "No comment.") + "</msg>", Svn("log", "--xml", "-r", "HEAD", document));
        }
    
        [Fact]
        public void CommitSavesTheTextTypedIntoTheDocumentFirst()
        {
            string document = CommittedDocument("report.docx");
            Load("word");
            Open(document);
            // The host window's control named "document" is its text; this text must be saved to
            // the file before the commit, since svn cat of HEAD must return exactly it.
            host.MainWindow.Controls.Find("document", true).Single().Text = "typed text";
            Callback("cbComments", "onChange", "Typed in the host.");
            answer = Progress;

            Callback("btnCommit", "onAction");

            Assert.Equal("typed text", Svn("cat", "-r", "HEAD", document));
            Assert.Contains("<msg>Typed in the host.</msg>", Svn("log", "--xml", "-r", "HEAD", document));
        }

        /// <summary>
        /// Set by Progress once the progress view reports Finished; it stays null if that never
        /// happens.
        /// </summary>
        private string result;

        /// <summary>The progress view: its result is read when it finishes, then the button and Close are pressed.</summary>
        private bool Progress(Form form)
        {
            // With closeButton as the button, the view is closed, and it is clicked a second time
            // only if the first click left it open.
            return Progress(form, "closeButton");
        }

        private bool Progress(Form form, string button)
        {
            // Only forms of type WaitForm are the progress view; any other form gets false, so the
            // caller's next test or the timer handles it.
            if (form.GetType().Name != "WaitForm") return false;
            progressView = form;
            Control status = form.Controls.Find("statusLabel", true).Single();
            EventHandler finished = delegate
            {
                // The status label's text starting with "Finished" marks the end of the command.
                if (!status.Text.StartsWith("Finished")) return;
                result = Text(form, "resultText");
                // Posted to the message loop, so the clicks run after the TextChanged handler
                // returns rather than closing the form inside its own status update.
                form.BeginInvoke((MethodInvoker)delegate
                {
                    Click(form, button);
                    if (!form.IsDisposed) Click(form, "closeButton");
                });
            };
            status.TextChanged += finished;
            // The command may have finished before the view was first seen: no change comes then.
            finished(status, EventArgs.Empty);
            return true;
        }

        private Form progressView;

        /// <summary>Presses the button of that name or text if the dialog has it.</summary>
        private static bool Press(Form form, string button)
        {
            // Matches the button's Name, or its Text with '&' mnemonic marks removed, so "&Yes"
            // matches "Yes".
            Button found = Descendants(form).OfType<Button>().FirstOrDefault(b => b.Name == button || b.Text.Replace("&", "") == button);
            if (found == null) return false;
            found.PerformClick();
            return true;
        }

        /// <summary>
        /// The file name box gives up its focus first: Mono keeps drawing the caret of a box
        /// closed with the focus, and that crashes in X11.
        /// </summary>
        private static bool Enter(Form form)
        {
            ((Control)form.AcceptButton).Focus();
            // Posted, so the click runs from the message loop after this timer tick has returned
            // and the focus change has taken effect.
            form.BeginInvoke((MethodInvoker)form.AcceptButton.PerformClick);
            return true;
        }

        /// <summary>Runs the test with My Versioned Documents set as the installer sets it (null: unset).</summary>
        private void WithVersionedDocuments(string folder, Action test)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftwareKey))
            {
                object saved = key.GetValue("MyVersionedDocuments");
                // A null folder deletes the value. The finally block puts back whatever was there,
                // or deletes it again.
                Restore(key, "MyVersionedDocuments", folder);
                try { test(); }
                finally { Restore(key, "MyVersionedDocuments", saved); }
            }
        }

        [Fact]
        public void TheProgressViewsDetailsNameTheCommitsFolderAndItsLog()
        {
            string document = CommittedDocument("report.docx");
            File.AppendAllText(document, " changed");
            Load("word");
            Open(document);
            string details = null;
            // The progress view is closed through its Details button. The Details form's "text"
            // control is read and the form is cancelled; the assignment sits inside the && chain,
            // so Cancel is pressed only when the text is not null.
            answer = form => Progress(form, "detailsButton") || form.Text == "Details" && (details = Text(form, "text")) != null && Press(form, "cancelButton");

            Callback("btnCommit", "onAction");

            // Expects the document's folder after a tab, followed by a space and a newline.
            Assert.Contains("Execution path:\t" + Path.GetDirectoryName(document) + " \n", details);
            // The document's path must appear somewhere after the "Modified" heading.
            Assert.Contains(document, details.Substring(details.IndexOf("Modified")));
        }

        [Theory]
        [InlineData("button1", false)]
        [InlineData("button2", true)]
        public void ANewDocumentOutsideIsMovedOrCopiedIntoMyVersionedDocumentsAndCommitted(string button, bool kept)
        {
            // The working copy's folder plays My Versioned Documents, so the moved or copied file
            // lands in a working copy.
            string wc = Path.GetDirectoryName(CommittedDocument("first.docx"));
            string outside = Path.Combine(temp, "new.docx");
            File.WriteAllText(outside, "new");
            Load("word");
            Open(outside);
            // The Save As dialog that follows is confirmed with Enter.
            answer = form => Press(form, button) || form.Text == "Save As" && Enter(form);

            WithVersionedDocuments(wc, () => Callback("btnCommit", "onAction"));

            Assert.Contains("<msg>No comment.</msg>", Svn("log", "--xml", "-r", "HEAD", Path.Combine(wc, "new.docx")));
            Assert.Equal(kept, File.Exists(outside));
        }
    
        [Theory]
        [InlineData("button1", true)]
        [InlineData("cancelButton", false)]
        public void ACommitRefusedForSomeoneElsesLockStealsTheLockOrStopsAndTheHostGoesOn(string button, bool committed)
        {
            string document = CommittedDocument("report.docx");
            string other = Path.Combine(temp, "other");
            // A second working copy where "someone" takes the lock, so the add-in's commit is
            // refused.
            Svn("checkout", "-q", new Uri(Path.Combine(temp, "repo")).AbsoluteUri, other);
            Svn("lock", "-q", "--username", "someone", Path.Combine(other, "report.docx"));
            File.AppendAllText(document, " changed");
            Load("word");
            Open(document);
            Callback("cbComments", "onChange", "Mine now.");
            // Only the lock dialog is answered. button1 steals the lock and the commit goes
            // through; cancelButton stops it and nothing is committed.
            answer = form => form.Text == "Document is locked" && Press(form, button);

            Callback("btnCommit", "onAction");

            Assert.Contains(dialogs, d => d == "Document is locked");
            Assert.Equal(committed, Svn("log", "--xml", "-r", "HEAD", document).Contains("<msg>Mine now.</msg>"));
            // The host goes on: its window takes clicks, the document is open and the next command runs.
            Assert.True(host.MainWindow.Enabled && !host.MainWindow.IsDisposed);
            Assert.Equal(document, ((Word.Application)host).ActiveDocument.FullName);
            answer = Progress;
            Callback("btnUpdate", "onAction");
            // After the refused or forced commit, Update must still run to success.
            Assert.StartsWith("'Update' operation completed successfully.", result);
        }
    
        /// <summary>The document changed here and in the repository: Update ends in a conflict.</summary>
        private string ConflictingDocument(string hostName, string name)
        {
            string document = CommittedDocument(name);
            string other = Path.Combine(temp, "other");
            Svn("checkout", "-q", new Uri(Path.Combine(temp, "repo")).AbsoluteUri, other);
            File.WriteAllText(Path.Combine(other, name), "theirs");
            // Their change becomes revision 2 (CommittedDocument made revision 1). The local
            // uncommitted "mine" then conflicts on Update.
            Svn("commit", "-q", "-m", "theirs", other);
            File.WriteAllText(document, "mine");
            Load(hostName);
            Open(document);
            return document;
        }

        [Theory]
        [InlineData("word", "Use Local Document", "mine")]
        [InlineData("excel", "Use Repository Document", "theirs")]
        public void UpdateWithAConflictKeepsMineOrTheirs(string hostName, string choice, string content)
        {
            string document = ConflictingDocument(hostName, hostName == "word" ? "report.docx" : "budget.xlsx");
            // Press returns false when the choice button is absent, so a form without it gets
            // "Yes" pressed instead.
            answer = form => Press(form, choice) || Press(form, "Yes");

            Callback("btnUpdate", "onAction");

            Assert.Equal(content, File.ReadAllText(document));
            // Either choice ends with the file at revision 2.
            Assert.Contains("Revision: 2", Svn("info", document));
            Assert.DoesNotContain("C", Svn("status", document));
            Assert.Contains(dialogs, d => d == "Conflicting changes detected!");
        }

        [Fact]
        public void UpdateWithAConflictWhoseQuestionIsClosedLeavesTheConflictForLater()
        {
            string document = ConflictingDocument("word", "report.docx");
            // Only the progress view is answered, so the conflict question is closed by the timer;
            // the result shows the add-in treats this as a cancel.
            answer = Progress;

            Callback("btnUpdate", "onAction");

            Assert.Contains(dialogs, d => d == "Conflicting changes detected!");
            Assert.StartsWith("C", Svn("status", document));
            // The exact text includes a space before the newline.
            Assert.Equal("Cannot perform 'update' operation. \nOperation cancelled by user.", result);
        }
    
        /// <summary>
        /// Someone else adds notes.docx beside the document; Update document folder is asked.
        /// With a gate, the working copy reaches its repository through an svn+ssh tunnel that
        /// waits while the gate file exists (30 s at most, so a broken Cancel fails, not hangs):
        /// the command still runs when Cancel takes effect. Cancel is pressed on every tick and
        /// takes effect once the view takes clicks (not while the confirmation is up).
        /// </summary>
        private string UpdateDocumentFolder(string gate = null)
        {
            string document = CommittedDocument("report.docx");
            string other = Path.Combine(temp, "other");
            Svn("checkout", "-q", new Uri(Path.Combine(temp, "repo")).AbsoluteUri, other);
            File.WriteAllText(Path.Combine(other, "notes.docx"), "notes");
            Svn("add", "-q", Path.Combine(other, "notes.docx"));
            Svn("commit", "-q", "-m", "notes", other);
            Load("word");
            Open(document);
            answer = form => Progress(form) || Press(form, "Yes");
            if (gate != null)
            {
                string tunnel = Path.Combine(temp, "tunnel");
                // svn+ssh runs SVN_SSH with the host and then the svnserve command. The script
                // drops arguments up to "svnserve", waits while the gate file exists (up to 300 ×
                // 0.1 s = 30 s), then runs svnserve itself on the local repository.
                File.WriteAllText(tunnel, "#!/bin/sh\nwhile [ \"$1\" != svnserve ]; do shift; done\n" +
                    "for i in $(seq 300); do [ -e '" + gate + "' ] || break; sleep 0.1; done\nexec \"$@\"\n");
                Run("chmod", "+x", tunnel);
                // Set process-wide, so the svn the add-in starts inherits it;
                // CancelInTheProgressView clears it afterwards.
                Environment.SetEnvironmentVariable("SVN_SSH", tunnel);
                // The same repository, now reached only through the tunnel.
                Svn("relocate", "svn+ssh://localhost" + Path.Combine(temp, "repo"), Path.GetDirectoryName(document));
                // Until the gate file exists, the tunnel passes straight through; from here on,
                // each svn+ssh connection waits.
                File.WriteAllText(gate, "");
                // Added after Load's own handler, so Cancel is pressed on each tick once Progress
                // has recorded the view.
                dialogTimer.Tick += delegate { if (progressView != null) Press(progressView, "cancelButton"); };
            }

            Callback("btnUpdateDocumentFolder", "onAction");
            // The path where the other checkout's notes.docx arrives if the update reached it.
            return Path.Combine(Path.GetDirectoryName(document), "notes.docx");
        }

        [Fact]
        public void UpdateDocumentFolderBringsTheFolderToTheNewestRevision()
        {
            // The other checkout's committed "notes" content has reached this folder.
            Assert.Equal("notes", File.ReadAllText(UpdateDocumentFolder()));
            Assert.StartsWith("'Update document folder' operation completed successfully.", result);
        }

        [Fact]
        public void CancelInTheProgressViewStopsTheCommand()
        {
            string gate = Path.Combine(temp, "gate");
            try
            {
                string notes = UpdateDocumentFolder(gate);

                // The cancelled update must not have brought in notes.docx.
                Assert.False(File.Exists(notes));
                Assert.Contains("cancel", result);
            }
            finally
            {
                // Deleting the gate releases any tunnel still waiting, and clearing SVN_SSH keeps
                // the tunnel away from later tests in this process.
                File.Delete(gate);
                Environment.SetEnvironmentVariable("SVN_SSH", null);
            }
        }
    
        [Fact]
        public void ACommandOnADocumentOutsideWithNoMyVersionedDocumentsSaysSoAndChangesNothing()
        {
            string outside = Path.Combine(temp, "new.docx");
            File.WriteAllText(outside, "new");
            Load("word");
            Open(outside);

            answer = Progress;

            // The My Versioned Documents value is removed for the whole command.
            WithVersionedDocuments(null, () => Callback("btnCommit", "onAction"));

            Assert.Equal("Cannot perform 'commit' operation. \nOperation cancelled by user.", result);
            // No repository was ever made, so the temp folder must still hold only the opened
            // file: nothing was copied, moved or created.
            Assert.Equal(new[] { "new.docx" }, Directory.GetFileSystemEntries(temp).Select(Path.GetFileName));
        }

        /// <summary>
        /// Excel merges only a shared workbook (MultiUserEditing); the stand-in's are never shared,
        /// so Merge from stops with its own warning before asking for the file.
        /// </summary>
        [Fact]
        public void MergeFromAWorkbookThatIsNotSharedWarnsAndChangesNothing()
        {
            string document = CommittedDocument("budget.xlsx");
            Load("excel");
            Open(document);

            Callback("btnMergeFrom", "onAction");

            // The warning is shown before any file is asked for, since the workbook is not shared.
            Assert.Contains(dialogs, d => d.Contains("could not be merged because of user multi editing option is not set"));
            // The working file still holds the committed "content".
            Assert.Equal("content", File.ReadAllText(document));
        }
    }
}
