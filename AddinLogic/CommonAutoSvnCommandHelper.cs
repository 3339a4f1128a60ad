/*
 * Wraps an ISvnClient with the document-level Subversion operations that the automation requests
 * call for. Most methods forward a full path together with the shared cancellation and
 * notification delegates and discard the client's out success flag, so a failure reaches the
 * caller only if the client throws. SvnAddDocument and SvnSetMimeType act on the path taken from
 * the document content; the other operations take the path as an argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core;
using System.Windows.Forms;
using Utils;
using Utils.FileSystem;

namespace Addin.Logic
{
    public class CommonAutoSvnCommandHelper : ICommonAutoSvnCommandHelper
    {
        private readonly IDocumentContent documentContent;
        private readonly ISvnClient svnClient;
        private readonly IsCancellingDelegate cancelling;
        private readonly NotificationDelegate notification;

        /// <summary>
        /// Builds a LibSvnClient bound to the given owner window and passes it to the constructor
        /// that accepts any ISvnClient.
        /// </summary>
        public CommonAutoSvnCommandHelper(IDocumentContent documentContent, IWin32Window owner, IsCancellingDelegate cancelling,
            NotificationDelegate notificationDelegate)
            : this(documentContent, new LibSvnClient(owner), cancelling, notificationDelegate)
        {
        }

        public CommonAutoSvnCommandHelper(IDocumentContent documentContent, ISvnClient svnClient, IsCancellingDelegate cancelling,
            NotificationDelegate notificationDelegate)
        {
            this.documentContent = documentContent;
            this.cancelling = cancelling;
            notification = notificationDelegate;
            this.svnClient = svnClient;
        }

        public void SvnMarkAsResolved(string fullName)
        {
            svnClient.MarkAsResolved(fullName);
        }

        public virtual void SvnAddDocument()
        {
            bool commited;
            svnClient.AddToSvn(documentContent.GetFullName(), cancelling, out commited);
        }

        /// <summary>
        /// An empty comment is rejected with ArgumentNullException just as a null one is, before
        /// the client is called.
        /// </summary>
        public void SvnCommit(string comments, string fullName)
        {
            if (string.IsNullOrEmpty(comments))
                throw new ArgumentNullException("comments");

            bool commited;
            svnClient.Commit(fullName, comments, cancelling, out commited, notification);
        }

        public void SvnSetMimeType(string mimeType)
        {
            svnClient.SetPropertyValue(documentContent.GetFullName(), "svn:mime-type", mimeType);
        }

        public void SvnCleanup(string dir)
        {
            bool cleanupDone;
            svnClient.Cleanup(dir, cancelling, out cleanupDone, notification);
        }

        public void SvnRevert(string fullName)
        {
            bool reverted;
            svnClient.Revert(fullName, cancelling, out reverted);
        }

        /// <summary>
        /// SvnGetLock and SvnStealLock differ only in the boolean, which is true for stealing; the
        /// third argument is null in both.
        /// </summary>
        public void SvnGetLock(string fullName)
        {
            bool locked;
            svnClient.GetLock(fullName, false, null, cancelling, out locked, notification);
        }

        public void SvnStealLock(string fullName)
        {
            bool locked;
            svnClient.GetLock(fullName, true, null, cancelling, out locked, notification);
        }

        /// <summary>
        /// SvnReleaseLock and SvnBreakLock likewise differ only in the boolean: false for a plain
        /// release, true for a break.
        /// </summary>
        public void SvnReleaseLock(string fullName)
        {
            bool released;
            svnClient.ReleaseLock(fullName, false, cancelling, out released, notification);
        }

        public void SvnBreakLock(string fullName)
        {
            bool released;
            svnClient.ReleaseLock(fullName, true, cancelling, out released, notification);
        }

        /// <summary>
        /// Enabling sets svn:needs-lock to the conventional value *, and disabling deletes the
        /// property, so a cleared file has no property rather than an empty one.
        /// </summary>
        private void SetNeedsLock(string fullName, bool needsLock)
        {
            if (needsLock)
            {
                svnClient.SetPropertyValue(fullName, "svn:needs-lock", "*");
            }
            else
            {
                svnClient.DeletePropertyIfExists(fullName, "svn:needs-lock");
            }
        }

        public void SvnSetNeedsLock(string fullName)
        {
            SetNeedsLock(fullName, true);
        }

        /// <summary>
        /// The property is set before the lock is requested, so a failure in the lock call still
        /// leaves the property in place.
        /// </summary>
        public void SvnSetNeedsLockAndGetLock(string fullName)
        {
            SetNeedsLock(fullName, true);
            SvnGetLock(fullName);
        }

        public void SvnClearNeedsLock(string fullName)
        {
            SetNeedsLock(fullName, false);
        }

        /// <summary>
        /// Forwards to SvnRevert with no further condition.
        /// </summary>
        public void SvnRevertIfChangesPersist(string fullName)
        {
            SvnRevert(fullName);
        }

        /// <summary>
        /// Returns the list produced by the client; its ok flag is dropped.
        /// </summary>
        public List<SvnLogEntry> SvnGetLog(string fullName, int revisionCount)
        {
            bool ok;
            return svnClient.Log(fullName, revisionCount, cancelling, out ok, notification);
        }

        public string SvnExport(string fullName, string toPath, long revision)
        {
            bool ok;
            return svnClient.Export(fullName, toPath, revision, cancelling, out ok, notification);
        }

        public void SvnUpdate(string fullName)
        {
            bool ok;
            svnClient.Update(fullName, cancelling, out ok, notification);
        }

        /// <summary>
        /// Updates the folder that contains the document, found with Path.GetDirectoryName, instead
        /// of the file alone.
        /// </summary>
        public void SvnUpdateDocumentFolder(string fullName)
        {
            bool ok;
            svnClient.Update(Path.GetDirectoryName(fullName), cancelling, out ok, notification);
        }

        /// <summary>
        /// The copy happens before the resolve call, so the file is marked resolved only once it
        /// holds the chosen content; if the copy throws, no resolve is attempted.
        /// </summary>
        public void SvnMarkAsResolvedUsingMine(string currentFullName, string mineFullName)
        {
            if (currentFullName == null)
                throw new ArgumentNullException("currentFullName");
            FileSystemHelper.CopyFile1OnTopOfFile2(mineFullName, currentFullName);
            SvnMarkAsResolved(currentFullName);
        }

        /// <summary>
        /// Same sequence using the incoming version; both paths are checked for null before
        /// anything is copied.
        /// </summary>
        public void SvnMarkAsResolvedUsingTheir(string currentFullName, string theirFullName)
        {
            if (theirFullName == null)
                throw new ArgumentNullException("theirFullName");
            if (currentFullName == null)
                throw new ArgumentNullException("currentFullName");
            FileSystemHelper.CopyFile1OnTopOfFile2(theirFullName, currentFullName);
            SvnMarkAsResolved(currentFullName);
        }
    }
}
