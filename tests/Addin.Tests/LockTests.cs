/*
 * Drives the add-in's ribbon commands inside a live Word or Excel instance against a Subversion
 * working copy, then checks the result with the svn command line and with the ribbon's own
 * callbacks. Each test builds a committed document, loads the host and opens the document, in that
 * order, before invoking a callback given by control id and callback name. Dialogs raised by a
 * command are answered through the handler that Press installs, so Press must run before the
 * callback that shows the dialog. The document field is shared between each test and Svn, which
 * appends its path to every svn call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace Addin.Tests
{
    /// <summary>Revert, Cleanup, Copy link, the lock commands, closing a locked document and the status refresh.</summary>
    public sealed class LockTests : AddinHarness
    {
        /// <summary>
        /// Path of the document under test; set by Start or by the test itself and read by Svn, so
        /// it must be set before any Svn call.
        /// </summary>
        private string document;

        /// <summary>
        /// The document is committed before the host is loaded, so the host opens a file that is
        /// already under version control.
        /// </summary>
        private void Start(string hostName, string name)
        {
            document = CommittedDocument(name);
            Load(hostName);
            Open(document);
        }

        /// <summary>Answers every dialog that has a button with one of the texts by pressing it.</summary>
        private void Press(params string[] texts)
        {
            // Replaces any earlier handler; returning false leaves a dialog without any of the
            // texts unanswered. Ampersands are removed so a mnemonic caption such as "&Yes"
            // matches "Yes".
            answer = form =>
            {
                Button button = Descendants(form).OfType<Button>()
                    .FirstOrDefault(b => texts.Contains(b.Text.Replace("&", "")));
                if (button == null) return false;
                // Pressed on the dialog's own thread, as a user's click arrives.
                form.BeginInvoke((MethodInvoker)button.PerformClick);
                return true;
            };
        }

        private string Svn(params string[] args)
        {
            return Run("svn", args.Concat(new[] { document }).ToArray());
        }

        [Fact]
        public void RevertPutsBackTheCommittedFileWhenTheUserSaysYes()
        {
            document = CommittedDocument("report.docx");
            // Written before the host opens it, so the document is already modified against its
            // committed text "content" when opened.
            File.WriteAllText(document, "changed");
            Load("word");
            Open(document);
            // Installed before the callback so the question the revert asks gets its "Yes".
            Press("Yes");

            Callback("btnRevert", "onAction");

            Assert.Equal("content", File.ReadAllText(document));
            // An empty svn status means no local modification is left.
            Assert.Equal("", Svn("status"));
        }

        [Fact]
        public void CleanupUnlocksTheWorkingCopy()
        {
            Start("excel", "budget.xlsx");
            // A row in the working copy database's wc_lock table leaves the working copy locked,
            // which svn status shows as "L" in its third column.
            Run("sqlite3", Path.Combine(temp, "wc", ".svn", "wc.db"), "insert into wc_lock values (1, '', -1)");
            Assert.StartsWith("  L", Run("svn", "status", Path.Combine(temp, "wc")));

            Callback("btnCleanup", "onAction");

            Assert.Equal("", Run("svn", "status", Path.Combine(temp, "wc")));
        }

        [Fact]
        public void CopyLinkPutsTheDocumentsUrlOnTheClipboard()
        {
            // A file:// repository has no link to share, so the working copy is served by svnserve.
            document = CommittedDocument("report.docx");
            // Port 0 lets the system pick a free loopback port; the listener is stopped straight
            // away so svnserve can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "svn://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/repo";
            listener.Stop();
            // svnserve serves the temp folder as its root, so "/repo" names the repository; new
            // Uri(url).Port reads back the port just picked.
            using (Process server = Process.Start("svnserve", "-d --foreground --listen-host 127.0.0.1 --listen-port " + new Uri(url).Port + " -r " + temp))
                try
                {
                    // Gives svnserve time to start listening before the relocate connects.
                    Thread.Sleep(500);
                    Run("svn", "relocate", url, Path.Combine(temp, "wc"));
                    Load("word");
                    Open(document);

                    Callback("btnCopyLink", "onAction");

                    Assert.Equal(url + "/report.docx", Clipboard.GetText());
                }
                finally
                {
                    // --foreground keeps the server running, so it is killed whether or not the
                    // asserts pass.
                    server.Kill();
                }
        }

        [Fact]
        public void GetLockLocksTheDocumentInTheRepository()
        {
            Start("excel", "budget.xlsx");

            Callback("btnGetLock", "onAction");

            // -r HEAD asks the repository, so the owner read here is the one stored on the server,
            // expected to be the login user.
            Assert.Contains("Lock Owner: " + Environment.UserName, Svn("info", "-r", "HEAD"));
            Assert.Equal("Status: Locked", Callback("edStatus", "getLabel"));
        }

        [Fact]
        public void ReleaseLockUnlocksTheDocument()
        {
            Start("word", "report.docx");
            // The lock is taken from the command line so only the release goes through the add-in.
            Svn("lock", "-q");

            Callback("btnReleaseLock", "onAction");

            Assert.DoesNotContain("Lock Owner", Svn("info", "-r", "HEAD"));
        }

        [Theory]
        [InlineData("word", "report.docx", "Set 'Needs Lock' Only", false)]
        [InlineData("excel", "budget.xlsx", "Set 'Needs Lock' and Get Lock", true)]
        public void ToggleNeedsLockSetsTheChoiceThenClearsIt(string hostName, string name, string choice, bool locked)
        {
            Start(hostName, name);
            // The dialog gets the row's choice; only the Excel row also takes a lock, as its
            // locked value says.
            Press(choice);

            // The third argument is the pressed state handed to the toggle's onAction: true to set
            // the property, and false below to clear it.
            Callback("btnToggleNeedsLock", "onAction", true);

            // proplist reads the working copy, so the property only has to be set locally, not
            // committed.
            Assert.Contains("svn:needs-lock", Svn("proplist"));
            Assert.Equal(locked, Svn("info", "-r", "HEAD").Contains("Lock Owner"));
            Assert.Equal(true, Callback("btnToggleNeedsLock", "getPressed"));

            Press("Clear 'Needs Lock'");
            Callback("btnToggleNeedsLock", "onAction", false);

            Assert.DoesNotContain("svn:needs-lock", Svn("proplist"));
            Assert.Equal(false, Callback("btnToggleNeedsLock", "getPressed"));
        }

        [Theory]
        [InlineData("word", "report.docx", "Release Lock and Close", true)]
        [InlineData("excel", "budget.xlsx", "Cancel", false)]
        public void ClosingADocumentILockedOffersToReleaseTheLockAndRemovesTheTemporaryFile(string hostName, string name, string choice, bool closes)
        {
            Start(hostName, name);
            Svn("lock", "-q");
            // A "~~" file beside the document, expected to be gone afterwards whichever choice is
            // pressed.
            string tempFile = Path.Combine(temp, "wc", "~~" + name);
            File.WriteAllText(tempFile, "temp");
            Press(choice);

            // 0 is wdDoNotSaveChanges, so Word closes without asking to save; Excel gets the same
            // through false.
            object save = 0;
            if (host is Word.Application) ((Word.Application)host).ActiveDocument.Close(ref save);
            else ((Excel.Application)host).ActiveWorkbook.Close(false);

            Assert.Contains("Document is about to close", dialogs);
            // "Release Lock and Close" lets the close finish, leaving no document and no lock;
            // Cancel keeps the one document open and the lock in place.
            Assert.Equal(closes ? 0 : 1, host is Word.Application ? ((Word.Application)host).Documents.Count : ((Excel.Application)host).Workbooks.Count);
            Assert.NotEqual(closes, Svn("info", "-r", "HEAD").Contains("Lock Owner"));
            Assert.False(File.Exists(tempFile));
        }

        [Fact]
        public void TheStatusFollowsTheDocumentOnOpenAndOnTheTimer()
        {
            document = CommittedDocument("budget.xlsx");
            // The property is committed before the host loads, so the first status the add-in
            // reads already has it.
            Svn("propset", "-q", "svn:needs-lock", "*");
            Svn("commit", "-q", "-m", "needs lock");
            Load("excel");
            Open(document);

            Assert.Equal(true, Callback("btnToggleNeedsLock", "getPressed"));
            Assert.Equal("Status: Normal", Callback("edStatus", "getLabel"));
            // Queries that show what is already shown ask the ribbon for no refresh.
            int invalidations = ribbonUI.Invalidations;
            Callback("btnToggleNeedsLock", "getPressed");
            Callback("edStatus", "getLabel");
            Assert.Equal(invalidations, ribbonUI.Invalidations);

            ((Excel.Application)host).ActiveWorkbook.Saved = false;
            // The label is polled for up to eight seconds; DoEvents pumps this thread's messages
            // so timer ticks on it can run between polls.
            DateTime end = DateTime.Now.AddSeconds(8);
            while (DateTime.Now < end && (string)Callback("edStatus", "getLabel") == "Status: Normal")
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            // Fails with the last label read if it never left Normal within the time.
            Assert.Equal("Status: Modified", Callback("edStatus", "getLabel"));
        }
    }
}
