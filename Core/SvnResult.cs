/*
 * Base set of status fields shared by the info and status results. The nullable flags allow a
 * third, unset state, while IsParentFolderUnderSvn, IsFileLocked and PropertiesModified are plain
 * bools that default to false.
 */
namespace Core
{
    public class SvnResult
    {
        public bool IsParentFolderUnderSvn;
        public bool? IsModified;
        public bool? IsConflicted;
        public bool? IsTreeConflict;
        public bool? IsDocumentLocked;
        public bool? IsWorkingCopyLocked;
        public bool IsFileLocked;
        public string LockOwner;
        public long? Revision;
        public string Uri;
        public bool? IsNotVersioned;
        public bool? ScheduledToAddToSvn;
        public string ConflictedMineFile;
        public string ConflictedOldFile;
        public string ConflictedNewFile;
        public bool PropertiesModified;
    }
}
