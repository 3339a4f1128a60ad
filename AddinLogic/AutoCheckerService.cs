namespace Addin.Logic
{
    /// <summary>
    /// The svn info checks of the document. A document opened by URL has no working-copy path, so
    /// each reports false for it instead of querying svn info.
    /// </summary>
    public partial class AutoCheckerService
    {
        /// <summary>
        /// A file only scheduled for add counts as not yet under version control.
        /// </summary>
        public bool IsDocumentUnderSvn()
        {
            return !documentContent.GetIsOpenedByUrl() && sih.SvnGetInfo(documentContent.GetFullName()).IsNotVersioned == false;
        }

        public bool IsDocumentInConflictingState()
        {
            return !documentContent.GetIsOpenedByUrl() && sih.SvnGetInfo(documentContent.GetFullName()).IsConflicted == true;
        }

        public bool IsDocumentInTreeConflictState()
        {
            return !documentContent.GetIsOpenedByUrl() && sih.SvnGetInfo(documentContent.GetFullName()).IsTreeConflict == true;
        }

        public bool IsDocumentScheduledToAddUnderSvn()
        {
            return !documentContent.GetIsOpenedByUrl() && sih.SvnGetInfo(documentContent.GetFullName()).ScheduledToAddToSvn == true;
        }

        /// <summary>
        /// True when the working copy holding the document is locked by an interrupted operation.
        /// </summary>
        public bool IsParentDirLocked()
        {
            return !documentContent.GetIsOpenedByUrl() && sih.SvnGetInfo(documentContent.GetFullName()).IsWorkingCopyLocked == true;
        }

        private bool IsDocumentModified()
        {
            return !documentContent.GetIsOpenedByUrl() && sih.SvnGetInfo(documentContent.GetFullName()).IsModified == true;
        }
    }
}
