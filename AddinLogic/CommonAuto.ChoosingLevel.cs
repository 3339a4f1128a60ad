using Resources;
using Utils.FileSystem;

namespace Addin.Logic
{
    public partial class CommonAuto
    {
        /// <summary>
        /// A new document is added together with its unversioned parent folders, which must go
        /// into the same commit, so the highest parent still scheduled for add is committed, else
        /// the file itself. No message (the combo box placeholder) gives the default comment.
        /// </summary>
        void CommitChoosingLevelAndDefaultComment(string msg, string path)
        {
            string parent = FileSystemHelper.GetParentDir(path);
            while (parent != null && sih.SvnGetInfo(parent).ScheduledToAddToSvn == true)
            {
                path = parent;
                parent = FileSystemHelper.GetParentDir(path);
            }
            ch.SvnCommit(string.IsNullOrEmpty(msg) ? UIResources.CommitMessageDefaultToSvnFormat : msg, path);
        }

        /// <summary>
        /// Cleanup runs on the working-copy root, where Subversion keeps the locks of the whole
        /// working copy, so the folder is walked up while its parent is still in the working copy.
        /// </summary>
        void CleanupDirChoosingLevel(string dir)
        {
            string parent = FileSystemHelper.GetParentDir(dir);
            while (parent != null && !string.IsNullOrEmpty(sih.SvnGetInfo(parent).Uri))
            {
                dir = parent;
                parent = FileSystemHelper.GetParentDir(dir);
            }
            ch.SvnCleanup(dir);
        }
    }
}
