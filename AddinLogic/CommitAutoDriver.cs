/*
 * Asks the user whether to take the Subversion lock before saving and turns the dialog answer into
 * a RequestResult.
 */
using System;
using Resources;

namespace Addin.Logic
{
    public class CommitAutoDriver
    {
        private readonly IUserInteractionController uic;

        public CommitAutoDriver(IUserInteractionController uic)
        {
            this.uic = uic;
        }

        /// <summary>
        /// Virtual, so it can be overridden. Yes, No and Cancel map to GetLock, DontGetLock and
        /// Cancel; any other DialogResult throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual RequestResult GetUserConfirmationToGetLockOnDocument()
        {
            var result = uic.ShowQuestion(UIResources.RequestGetLockAndSaveChanges);
            switch (result)
            {
                case System.Windows.Forms.DialogResult.Yes:
                    return RequestResult.GetLock;
                case System.Windows.Forms.DialogResult.No:
                    return RequestResult.DontGetLock;
                case System.Windows.Forms.DialogResult.Cancel:
                    return RequestResult.Cancel;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public enum RequestResult
        {
            GetLock,
            DontGetLock,
            Cancel
        }
    }
}
