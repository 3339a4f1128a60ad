/*
 * Opens a Word document with a known number of committed revisions, shows its log through the
 * ribbon and then drives the log pane, which it finds by control name in the host's main window.
 * Revision 1 carries the message "first" and each later revision N holds "content N" with message
 * "commit N", so rows read "1 first" and "N commit N". The tests compare the pane's rows with that
 * pattern.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Addin.UI;
using Addin.UI.Controls;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Addin.Tests
{
    /// <summary>Show log through the ribbon: the task pane the host creates by its ProgId.</summary>
    public sealed class ShowLogTests : AddinHarness
    {
        /// <summary>
        /// A fresh eight-hex-digit suffix per test instance, so each test works on its own file
        /// name.
        /// </summary>
        private readonly string name = "log-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".docx";

        [Fact]
        public void ListsTheRevisionsNewestFirstAndOpensAnOlderOne()
        {
            Document(3);

            Callback("btnShowLog", "onAction");

            Assert.Equal(new[] { "3 commit 3", "2 commit 2", "1 first" }, Rows());
            // Rows are newest first, so index 2 of the three is revision 1.
            List.Items[2].Selected = true;
            PaneClick("openButton");
            string opened = ((Word.Application)host).ActiveDocument.FullName;
            try
            {
                // An opened older revision lands in the temp folder as "rev1." plus the name and
                // holds revision 1's text.
                Assert.Equal(Path.Combine(Path.GetTempPath(), "rev1." + name), opened);
                Assert.Equal("content", File.ReadAllText(opened));
            }
            finally
            {
                // Deleted even when an assert fails, since it lies outside the working copy.
                File.Delete(opened);
            }
        }

        [Fact]
        public void NextRevisionsAddsOlderOnesAndRefreshShowsANewCommit()
        {
            int count = Constants.ShowLogEntriesDefaultCount + 2;
            string document = Document(count);
            Callback("btnShowLog", "onAction");
            // The first fill stops at the default count, two rows short of all revisions.
            Assert.Equal(Constants.ShowLogEntriesDefaultCount, Rows().Length);

            // Fetches the older entries, so all count rows appear, down to revision 1.
            PaneClick("nextButton");

            Assert.Equal(count, Rows().Length);
            Assert.Equal("1 first", Rows().Last());

            Commit(document, count + 1);
            // Refresh must pick up the commit made after the pane was filled and show it first.
            PaneClick("refreshButton");

            Assert.Equal(count + 1, Rows().Length);
            Assert.Equal((count + 1) + " commit " + (count + 1), Rows().First());
        }

        [Fact]
        public void ThePaneIsDroppedWhenItsDocumentClosesAndMadeAgainOnTheNextShowLog()
        {
            string document = Document(2);
            Callback("btnShowLog", "onAction");

            object save = Word.WdSaveOptions.wdDoNotSaveChanges;
            ((Word.Application)host).ActiveDocument.Close(ref save);

            // Closing the document removes the pane from the main window; the next Show log below
            // builds a new one.
            Assert.Empty(host.MainWindow.Controls.Find("showLog", true));
            Open(document);
            Callback("btnShowLog", "onAction");
            Assert.Equal(new[] { "2 commit 2", "1 first" }, Rows());
            // Only dialogs bearing the product's short name may have been recorded; any other
            // dialog text fails the test.
            Assert.Empty(dialogs.Where(d => d != ProductInfo.ProductShortName));
        }

        /// <summary>The document open in Word with revisions 1 ("first") to the given one.</summary>
        private string Document(int revisions)
        {
            string document = CommittedDocument(name);
            // Starts at 2 because CommittedDocument has already made revision 1.
            for (int revision = 2; revision <= revisions; revision++)
            {
                Commit(document, revision);
            }
            Load("word");
            Open(document);
            return document;
        }

        private static void Commit(string document, int revision)
        {
            File.WriteAllText(document, "content " + revision);
            Run("svn", "commit", "-q", "-m", "commit " + revision, document);
        }

        private Control Pane
        {
            // Searches all descendants; Single fails the test if the pane is missing or present
            // twice.
            get { return host.MainWindow.Controls.Find("showLog", true).OfType<ShowLogControl>().Single(); }
        }

        private ListView List
        {
            get { return (ListView)Pane.Controls.Find("list", true).Single(); }
        }

        private string[] Rows()
        {
            // SubItems[3] is the message column, so a row reads as "revision message".
            return List.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[3].Text).ToArray();
        }

        private void PaneClick(string button)
        {
            ((Button)Pane.Controls.Find(button, true).Single()).PerformClick();
        }
    }
}
