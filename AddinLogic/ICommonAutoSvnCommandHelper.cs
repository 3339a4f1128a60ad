/*
 * Declares the Subversion commands that the automations run against a document. These cover
 * conflict resolution, add, commit, cleanup, update, revert, the lock and needs-lock operations,
 * setting the MIME type, reading log entries and exporting a revision. Most commands take the
 * document's full path; SvnAddDocument and SvnSetMimeType take none.
 */
using System.Collections.Generic;

using Core;

namespace Addin.Logic
{
    public interface ICommonAutoSvnCommandHelper
    {
        void SvnMarkAsResolved(string fullName);

        void SvnAddDocument();

        void SvnCommit(string comments, string fullName);

        void SvnSetMimeType(string mimeType);

        void SvnCleanup(string dir);

        void SvnMarkAsResolvedUsingMine(string currentFullName, string mineFullName);

        void SvnMarkAsResolvedUsingTheir(string currentFullName, string theirFullName);

        void SvnUpdate(string fullName);

        void SvnUpdateDocumentFolder(string fullName);

        void SvnRevert(string fullName);

        void SvnGetLock(string fullName);

        void SvnStealLock(string fullName);

        void SvnReleaseLock(string fullName);

        void SvnBreakLock(string fullName);

        void SvnSetNeedsLock(string fullName);

        void SvnSetNeedsLockAndGetLock(string fullName);

        void SvnClearNeedsLock(string fullName);

        void SvnRevertIfChangesPersist(string fullName);

        List<SvnLogEntry> SvnGetLog(string fullName, int showLogRevisionCount);

        string SvnExport(string fullName, string toPath, long revision);
    }
}
