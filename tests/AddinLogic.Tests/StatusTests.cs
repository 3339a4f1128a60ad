/*
 * Checks how Addin.Logic sorts Subversion notifications into changes and errors, and how it reads
 * a working-copy file's disk status, using a real repository made in a temp folder. The second
 * test steps one file through its statuses in turn, since each step builds on the working copy the
 * previous step left.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Addin.Logic;
using Core;
using SharpSvn;
using Utils;
using Xunit;

namespace AddinLogic.Tests
{
    public class StatusTests
    {
        /// <summary>
        /// Cancel query that never cancels.
        /// </summary>
        static bool Never() { return false; }

        [Fact]
        public void StatusWatcherSortsEveryNotificationCoreSends()
        {
            var changes = new[]
            {
                SvnNotifyAction.Add, SvnNotifyAction.UpdateAdd, SvnNotifyAction.CommitAdded, SvnNotifyAction.Delete,
                SvnNotifyAction.UpdateDelete, SvnNotifyAction.CommitDeleted, SvnNotifyAction.UpdateUpdate,
                SvnNotifyAction.CommitModified, SvnNotifyAction.Copy, SvnNotifyAction.PropertyAdded,
                SvnNotifyAction.PropertyModified, SvnNotifyAction.PropertyDeleted,
                SvnNotifyAction.PropertyDeletedNonExistent, SvnNotifyAction.Revert, SvnNotifyAction.Restore,
            };
            var errors = new[]
            {
                SvnNotifyAction.Skip, SvnNotifyAction.TreeConflict, SvnNotifyAction.LockFailedLock,
                SvnNotifyAction.LockFailedUnlock, SvnNotifyAction.RevertFailed, SvnNotifyAction.Exists,
                SvnNotifyAction.ExternalFailed,
            };
            foreach (SvnNotifyAction action in Enum.GetValues(typeof(SvnNotifyAction)))
            {
                // A fresh watcher per action, so each report reflects that one notification alone.
                var watcher = new StatusWatcher();
                watcher.Notify(new NotificationArgs(SvnNotifyHelper.Translate(action), "a.docx"));
                StatusReport report = watcher.GetReport("wc");
                // An action must report changes exactly when it is listed in changes, and errors
                // exactly when it is listed in errors; an action in neither list reports neither.
                // The failure message names the action.
                Assert.True(changes.Contains(action) == report.HasChanges, action + " changes");
                Assert.True(errors.Contains(action) == report.HasErrors, action + " errors");
            }
        }

        [Fact]
        public void DiskStatusFollowsTheWorkingCopyFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "addinlogictests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var client = new LibSvnClient((IWin32Window)null);
                var sih = new SvnInformationHelper(client, delegate { });
                bool cancelled;
                client.CreateRepository(Path.Combine(dir, "repo"));
                string repoUri = new Uri(Path.Combine(dir, "repo")).AbsoluteUri;
                client.Checkout(repoUri, Path.Combine(dir, "mine"));
                // Both checkouts are taken from the empty repository, so "theirs" has no a.docx
                // until its update below.
                client.Checkout(repoUri, Path.Combine(dir, "theirs"));
                string file = Path.Combine(dir, "mine", "a.docx");
                File.WriteAllText(file, "one");
                Assert.Equal(DocumentStatus.DiskStatusEnum.Unversioned, sih.SvnGetDiskStatus(file));

                client.AddToSvn(file, Never, out cancelled);
                client.Commit(file, "first", Never, out cancelled, delegate { });
                Assert.Equal(DocumentStatus.DiskStatusEnum.Normal, sih.SvnGetDiskStatus(file));

                client.SetPropertyValue(file, "svn:mime-type", MimeTypeHelper.GetMimeTypeByFileExtension(".docx"));
                // A property change alone, with the text untouched, gives PropertiesModified.
                Assert.Equal(DocumentStatus.DiskStatusEnum.PropertiesModified, sih.SvnGetDiskStatus(file));

                File.WriteAllText(file, "two");
                // Once the text changes too, Modified is reported instead.
                Assert.Equal(DocumentStatus.DiskStatusEnum.Modified, sih.SvnGetDiskStatus(file));

                client.GetLock(file, false, null, Never, out cancelled, delegate { });
                // Holding the lock reports Locked even though the text is still modified; the lock
                // is released again so the later commit from theirs is not refused by it.
                Assert.Equal(DocumentStatus.DiskStatusEnum.Locked, sih.SvnGetDiskStatus(file));
                client.ReleaseLock(file, false, Never, out cancelled, delegate { });

                // Their commit and my update of the same file, watched as the folder update watches it.
                string theirs = Path.Combine(dir, "theirs");
                // Brings revision 1's a.docx into theirs before it is edited.
                client.Update(theirs, Never, out cancelled, delegate { });
                File.WriteAllText(Path.Combine(theirs, "a.docx"), "three");
                File.WriteAllText(Path.Combine(theirs, "b.docx"), "new");
                client.AddToSvn(Path.Combine(theirs, "b.docx"), Never, out cancelled);
                client.Commit(theirs, "second", Never, out cancelled, delegate { });
                var watcher = new StatusWatcher();
                // The folder update of mine reports through watcher.Notify, and the driver reads
                // that same watcher afterwards.
                new CommonAutoSvnCommandHelper(null, client, Never, watcher.Notify).SvnUpdateDocumentFolder(file);
                var driver = new UpdateFolderAutoDriver(null, watcher);
                // The arriving b.docx counts as a change, while the text conflict on a.docx,
                // between mine's "two" and their "three", is not counted as an error; the file's
                // disk status then reads Conflicted.
                Assert.True(driver.WereChanges());
                Assert.False(driver.WereErrors());
                Assert.Equal(DocumentStatus.DiskStatusEnum.Conflicted, sih.SvnGetDiskStatus(file));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
