/*
 * Turns one SharpSvn status callback into the flags of an SvnStatusResult. The constructor keeps
 * the event args and reads conflict paths, tree-conflict state and wedged state from them.
 * UpdateStatus then copies those values onto a caller's result object, together with modification,
 * versioning, URI and lock details read again from the stored args.
 */
using System.IO;
using SharpSvn;

namespace Core
{
    public class StatusHelper
    {
        /// <summary>
        /// Conflict paths are gathered only for content conflicts, while the tree-conflict and
        /// wedged checks run for every status.
        /// </summary>
        public StatusHelper(SvnStatusEventArgs status)
        {
            args = status;
            if (status.LocalContentStatus == SvnStatus.Conflicted)
                SetPropertiesOnConflicted(status);
            SetProperties(status);
        }

        public bool IsFileInConflictingState
        {
            get { return isFileInConflictingState; }
            private set { isFileInConflictingState = value; }
        }

        public string ConflictWorkFile
        {
            get { return conflictWorkFile; }
        }

        public string ConflictOldFile
        {
            get { return conflictOldFile; }
        }

        public string ConflictNewFile
        {
            get { return conflictNewFile; }
        }

        private string conflictNewFile;
        private string conflictOldFile;
        private string conflictWorkFile;
        private bool isFileInConflictingState;
        private SvnStatusEventArgs args;

        /// <summary>
        /// Nothing here resets this flag, because SetProperties only ever sets it to true.
        /// </summary>
        public bool IsFileInTreeConflictingState;

        public bool IsWorkingCopyLocked;

        public void SetPropertiesOnConflicted(SvnStatusEventArgs e)
        {
            IsFileInConflictingState = true;
            // When WorkingCopyInfo is null the item still counts as conflicted, but all three
            // conflict paths stay null.
            if (e.WorkingCopyInfo != null)
            {
                string directory = Path.GetDirectoryName(e.FullPath);
                conflictWorkFile =
                    ConvertToFullPath(directory, e.WorkingCopyInfo.ConflictWorkFile);
                conflictOldFile =
                    ConvertToFullPath(directory, e.WorkingCopyInfo.ConflictOldFile);
                conflictNewFile =
                    ConvertToFullPath(directory, e.WorkingCopyInfo.ConflictNewFile);
            }
        }

        public void SetProperties(SvnStatusEventArgs e)
        {
            if (e.TreeConflict != null)
                IsFileInTreeConflictingState = true;
            if (e.Wedged)
                IsWorkingCopyLocked = true;
        }

        /// <summary>
        /// Returns null for a null name and otherwise joins the name to the item's directory, so
        /// directory C:\wc and name doc.txt.mine give C:\wc\doc.txt.mine.
        /// </summary>
        private static string ConvertToFullPath(string directory, string fileName)
        {
            if (fileName != null)
                return Path.Combine(directory, fileName);
            return null;
        }

        /// <summary>
        /// Writes to SvnStatusResult's own plain bool fields IsModified, IsConflicted and
        /// IsTreeConflict, which hide the nullable fields of SvnResult.
        /// </summary>
        internal void UpdateStatus(ref SvnStatusResult result)
        {
            result.ConflictedMineFile = ConflictWorkFile;
            result.ConflictedOldFile = ConflictOldFile;
            result.ConflictedNewFile = ConflictNewFile;
            result.IsConflicted = IsFileInConflictingState;
            result.IsWorkingCopyLocked = IsWorkingCopyLocked;
            result.IsTreeConflict = IsFileInTreeConflictingState;
            if (args.Uri != null)
                result.Uri = args.Uri.ToString();
            // Only a plain Modified content status counts, so Added, Replaced or Conflicted
            // content leaves IsModified false.
            result.IsModified = args.LocalContentStatus == SvnStatus.Modified;
            // Property additions, deletions, replacements and conflicts all count as modified
            // properties, not only plain edits.
            result.PropertiesModified =
                args.LocalPropertyStatus == SvnStatus.Modified ||
                args.LocalPropertyStatus == SvnStatus.Added ||
                args.LocalPropertyStatus == SvnStatus.Conflicted ||
                args.LocalPropertyStatus == SvnStatus.Deleted ||
                args.LocalPropertyStatus == SvnStatus.Modified ||
                args.LocalPropertyStatus == SvnStatus.Replaced;
            result.IsNotVersioned = args.LocalContentStatus == SvnStatus.NotVersioned;
            // A lock token in the working copy marks the file as locked, and without working-copy
            // info the lock fields are cleared to false and null.
            if (args.WorkingCopyInfo != null)
            {
                result.IsFileLocked = args.WorkingCopyInfo.LockToken != null;
                result.LockOwner = args.WorkingCopyInfo.LockOwner;
            }
            else
            {
                result.IsFileLocked = false;
                result.LockOwner = null;
            }
        }
    }
}
