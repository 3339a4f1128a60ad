/*
 * Reads Subversion information about a path through an ISvnClient: remote and local info, the MIME
 * type and needs-lock properties, and a single disk status derived from the local info. The info
 * calls pass a cancellation delegate that always returns false and ignore the out success flag.
 */
using Core;
using Core.Exceptions;
using System.Windows.Forms;
using Utils;
using Utils.Logging;

namespace Addin.Logic
{
    public class SvnInformationHelper : ISvnInformationHelper
    {
        private readonly ISvnClient svnClient;
        private readonly NotificationDelegate notification;

        public SvnInformationHelper(IWin32Window owner, NotificationDelegate notificationDelegate)
            : this(new LibSvnClient(owner), notificationDelegate)
        {
        }

        public SvnInformationHelper(ISvnClient svnClient, NotificationDelegate notificationDelegate)
        {
            this.svnClient = svnClient;
            notification = notificationDelegate;
        }

        public SvnRemoteInfoResult SvnGetRemoteInfo(string path)
        {
            bool ok;
            return svnClient.GetRemoteInfo(path, () => false, out ok, notification);
        }

        public SvnInfoResult SvnGetInfo(string path)
        {
            bool ok;
            return svnClient.GetInfo(path, false, () => false, out ok, notification);
        }

        public string SvnGetCurrentMimeType(string path)
        {
            string mimeType;
            svnClient.GetPropertyValue(path, "svn:mime-type", out mimeType);
            return mimeType;
        }

        /// <summary>
        /// Any non-empty property value counts as needing a lock; a missing or empty value gives
        /// false.
        /// </summary>
        public bool SvnGetCurrentNeedsLock(string path)
        {
            string needsLock;
            svnClient.GetPropertyValue(path, "svn:needs-lock", out needsLock);
            return !string.IsNullOrEmpty(needsLock);
        }

        /// <summary>
        /// Treats a null flag as false, so missing info never selects a status.
        /// </summary>
        private bool ExistsAndTrue(bool? nullable)
        {
            return nullable.HasValue && nullable.Value;
        }

        /// <summary>
        /// Maps Subversion info onto a single disk status. The order of the checks sets precedence.
        /// For example, a file that is both conflicted and modified is reported as Conflicted.
        /// </summary>
        public DocumentStatus.DiskStatusEnum SvnGetDiskStatus(string path)
        {
            // Only SvnToolException is caught; it is logged as a warning and turned into Unknown,
            // and other exceptions reach the caller.
            try
            {
                SvnInfoResult info = SvnGetInfo(path);

                // Example: an unversioned path returns Unversioned whatever other flags are set,
                // and a working copy that needs cleanup wins over any conflict or modification.
                if (ExistsAndTrue(info.IsNotVersioned))
                {
                    return DocumentStatus.DiskStatusEnum.Unversioned;
                }

                if (ExistsAndTrue(info.IsWorkingCopyLocked))
                {
                    return DocumentStatus.DiskStatusEnum.NeedsCleanup;
                }

                if (ExistsAndTrue(info.IsConflicted) || ExistsAndTrue(info.IsTreeConflict))
                {
                    return DocumentStatus.DiskStatusEnum.Conflicted;
                }

                // Locked requires IsFileLocked together with IsDocumentLocked being true.
                if (info.IsFileLocked && ExistsAndTrue(info.IsDocumentLocked))
                {
                    return DocumentStatus.DiskStatusEnum.Locked;
                }

                // Content changes outrank property changes, so a file with both reports Modified.
                if (ExistsAndTrue(info.IsModified))
                {
                    return DocumentStatus.DiskStatusEnum.Modified;
                }

                if (ExistsAndTrue(info.PropertiesModified))
                {
                    return DocumentStatus.DiskStatusEnum.PropertiesModified;
                }

                return DocumentStatus.DiskStatusEnum.Normal;
            }
            catch (SvnToolException ex)
            {
                Logger.WriteWarningFormat(LogSource.SlikSvn, "Cannon get document status\n{0}", ex);
                return DocumentStatus.DiskStatusEnum.Unknown;
            }
        }
    }
}
