/*
 * Turns user dialog answers into the enum values and requests that the update automata act on.
 * Every prompt goes through the IUserInteractionController given at construction, and both methods
 * are virtual so a derived driver can replace them.
 */
using Resources;
using Utils.Exceptions;

namespace Addin.Logic
{
    public class AutoDriver
    {
        /// <summary>
        /// Shared with derived drivers, which issue their own prompts through it.
        /// </summary>
        protected readonly IUserInteractionController uic;
        public AutoDriver(IUserInteractionController uic)
        {
            this.uic = uic;
        }

        #region SaveRequestResult enum

        public enum SaveRequestResult
        {
            SaveChanges,
            DontSaveChanges,
            Cancel,
        }

        #endregion

        /// <summary>
        /// Asks whether local changes in a read-only document should be kept. Button 1 maps to
        /// SaveChanges and button 2 to DontSaveChanges; cancel or any other answer maps to Cancel.
        /// </summary>
        public virtual SaveRequestResult GetUserConfirmationToSaveChangesInReadOnlyDocument()
        {
            RichQuestionResult result = uic.ShowRichQuestion("Cannot update locally modified document",
                UIResources.SaveLocalChangesInReadOnlyDocConfirmation,
                "&Save Changes",
                "&Discard Changes");
            switch (result)
            {
                case RichQuestionResult.Button1Pressed:    // save as another file
                    return SaveRequestResult.SaveChanges;

                case RichQuestionResult.Button2Pressed:    // discard and update
                    return SaveRequestResult.DontSaveChanges;
                
                case RichQuestionResult.CancelPressed:
                default:                            // cancel update
                    return SaveRequestResult.Cancel;    
            }
        }

        /// <summary>
        /// Either assigns request or throws. None means the user backed out, so
        /// OperationCancelledByUserException is raised, and an unmapped mode raises
        /// UnknownEnumValueException.
        /// </summary>
        public virtual void GetResolveConflictsRequest(out CommonAutoRequest request)
        {
            ResolveConflictMode mode = uic.ChooseResolveConflictMode();
            switch (mode)
            {
                case ResolveConflictMode.None:
                    throw new OperationCancelledByUserException();

                case ResolveConflictMode.UseLocal:
                    request = CommonAutoRequest.SvnResolveConflictsUsingMine;
                    break;

                case ResolveConflictMode.UseRepository:
                    request = CommonAutoRequest.SvnResolveConflictsUsingTheir;
                    break;

                default:
                    throw new UnknownEnumValueException(mode);
            }
        }
    }
}
