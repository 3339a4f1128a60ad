/*
 * Extends AutoDriver with what the document-folder update needs. It confirms the folder update,
 * offers to open the folder afterwards, reports that a finished command can't be cancelled, and
 * reads errors and changes from an IStatusWatcher. Each yes/no/cancel question maps DialogResult
 * values onto its own small enum.
 */
using System;
using System.Windows.Forms;
using Resources;

namespace Addin.Logic
{
    public class UpdateFolderAutoDriver : AutoDriver
    {
        #region enum UpdateFolderRequestResult

        public enum UpdateFolderRequestResult
        {
            UpdateFolder,
            Cancel
        }

        #endregion

        #region enum OpenFolderRequestResult

        public enum OpenFolderRequestResult
        {
            OpenFolder,
            DoNotOpenFolder,
            Cancel
        }

        #endregion

        private readonly IStatusWatcher statusWatcher;

        public UpdateFolderAutoDriver(IUserInteractionController uic, IStatusWatcher statusWatcher) 
            : base(uic)
        {
            this.statusWatcher = statusWatcher;
        }

        public UpdateFolderRequestResult GetUserConfirmationToUpdateDocumentFolder()
        {
            DialogResult result = uic.ShowQuestion(
                string.Format(UIResources.UpdateDocumentFolderConfirmation, Environment.NewLine) );

            switch (result)
            {
                // Only Yes confirms; No, Cancel and any other answer map to Cancel.
                case DialogResult.Yes:
                    return UpdateFolderRequestResult.UpdateFolder;

                case DialogResult.No:
                case DialogResult.Cancel:
                default:
                    return UpdateFolderRequestResult.Cancel;
            }
        }

        public void ShowMessageCannotCancelCommand()
        {
            uic.ShowInfo("The operation cannot be cancelled because it has been already finished.");
        }

        public OpenFolderRequestResult GetUserConfirmationToOpenUpdatedDocumentFolder()
        {
            DialogResult result = uic.ShowQuestion(
                string.Format("Update finished.{0}Do you want to open the document folder?", Environment.NewLine));

            // Here No and Cancel differ: No gives DoNotOpenFolder, while Cancel or any unlisted
            // answer gives Cancel.
            switch (result)
            {
                case DialogResult.Yes:
                    return OpenFolderRequestResult.OpenFolder;

                case DialogResult.No:
                    return OpenFolderRequestResult.DoNotOpenFolder;

                case DialogResult.Cancel:
                default:
                    return OpenFolderRequestResult.Cancel;
            }
        }

        public bool WereErrors()
        {
            // Each of these methods calls GetReport itself, so asking both questions calls it
            // twice.
            return this.statusWatcher.GetReport(null).HasErrors;
        }

        public bool WereChanges()
        {
            return this.statusWatcher.GetReport(null).HasChanges;
        }
    }
}
