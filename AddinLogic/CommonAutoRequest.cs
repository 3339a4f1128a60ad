/*
 * Lists the follow-up actions that an automation step can ask its caller to carry out, read
 * through IAuto.CurrentRequest. The values cover saving the document, Subversion update, commit,
 * cleanup and revert, conflict resolution, lock and needs-lock handling, and refreshes of a status
 * cache.
 */
namespace Addin.Logic
{
    public enum CommonAutoRequest
    {
        /// <summary>
        /// The default value.
        /// Don't set this value.
        /// </summary>
        Unknown,

        /// <summary>
        /// Set this value if there is nothing to do.
        /// </summary>
        NoRequest,

        DocumentSave,

        SvnResolveConflicts,
        SvnAdd,
        SvnCommit,
        SvnCleanupParentDirNoUnblock,
        SvnCleanupParentDir,
        SvnRevert,

        /// <summary>
        /// The members have no explicit numbers, so inserting or reordering one here shifts the
        /// integer value of every later member.
        /// </summary>
        DocumentSetCorrectMimeType,
        SvnResolveConflictsUsingMine,
        SvnResolveConflictsUsingTheir,
        SvnResolveConflictsUsingMergeTheirToMine,
        SvnUpdateModifiedDocument,
        SvnUpdateNonModifiedDocument,
        SvnUpdateDocumentFolder,
        SvnResolveConflictsNoMultiEditing,
        SvnGetLock,                 
        SvnStealLock,
        SvnReleaseLock,
        SvnSetNeedsLock,
        SvnSetNeedsLockAndGetLock,
        SvnClearNeedsLockNoUnblock,
        DocumentUnblockSaveToTemp,
        SvnGetLockNoUnblock,
        ReplaceDocumentWithTemp,
        SvnRevertIfChangesPersit,
        SvnReleaseLockNoUnblock,
        SvnCommitNoUnblock,
        UpdateSvnStatusCache,
        UpdateSvnStatusCacheCacheDiskStatus,
        SvnShowLog,
        UpdateSvnStatusCacheToNoDocument,
        UpdateSvnStatusCacheToUnsupportedDocFormat,
        UpdateSvnStatusCacheToUnversioned,
        UpdateSvnStatusCacheToNotUnderSvn,
        UpdateSvnStatusCacheToUnknown,
        SvnBreakLock,
        DocumentSetSavedToTrue,
        NewDocumentStartVersioning
    }
}
