/*
 * Declares the working-copy and repository operations the program needs, so callers depend on an
 * interface rather than a concrete client. Most of the long-running calls follow one pattern: they
 * take a cancelling delegate, report cancellation through an out flag, and usually take a
 * notification delegate for progress. The calls that take no cancelling delegate give callers no
 * way to stop them.
 */
using System.Collections.Generic;
using Utils;

namespace Core
{
    public interface ISvnClient
    {
        string Update(string uripath, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        /// <summary>
        /// Revert and AddToSvn take a cancelling delegate but no notification delegate, so callers
        /// get no progress reports from them.
        /// </summary>
        void Revert(string uripath, IsCancellingDelegate cancelling, out bool cancelled);
        void MarkAsResolved(string uripath);
        void Cleanup(string uridir, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        void AddToSvn(string path, IsCancellingDelegate cancelling, out bool cancelled);
        /// <summary>
        /// SvnInfoResult adds the repository root and a nullable IsRemoteUpdated flag to the shared
        /// SvnResult fields.
        /// </summary>
        SvnInfoResult GetInfo(string path, bool isRemote, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        /// <summary>
        /// This returns only the nullable remote flag, without any of the SvnResult fields.
        /// </summary>
        SvnRemoteInfoResult GetRemoteInfo(string path, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        void Commit(string path, string comments, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        void SetPropertyValue(string path, string propertyName, string propertyValue);
        /// <summary>
        /// The value comes back through the out parameter, and the method itself returns nothing.
        /// </summary>
        void GetPropertyValue(string path, string propertyName, out string propertyValue);
        /// <summary>
        /// CreateRepository and Checkout take neither cancelling nor notification delegates.
        /// </summary>
        void CreateRepository(string path);
        void Checkout(string repositoryUri, string workingCopyDirectoryPath);
        void GetLock(string path, bool steal, string comment, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        void ReleaseLock(string path, bool breakLock, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        void DeletePropertyIfExists(string uripath, string propertyName);
        List<SvnLogEntry> Log(string fullName, int revisionCount, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
        string Export(string localPath, string toPathPrefix, long revision, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification);
    }
}
