/*
 * Reverts the open document's local changes through a step-by-step state machine driven by
 * ExecuteStep, and through a small driver that asks the user to confirm. A writable document is
 * saved first, then checked for versioning and modifications before an SvnRevert request. A
 * read-only document is not saved: its unsaved edits are set aside with DocumentUnblockSaveToTemp,
 * and an SvnRevertIfChangesPersit request follows one step later. Both paths need the driver's
 * confirmation and end in FinishOk with Success after the revert request.
 */
using Resources;
using Utils.Exceptions;
using System.Windows.Forms;

namespace Addin.Logic
{
    public class RevertAuto : IAuto<RevertAuto.Result>
    {
        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorActiveDocNotUnderSvn,
            ErrorNewDocNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorDocIsNotModified,
            ErrorOperationCancelledByUser,
            ErrorOpenedByUrl,
        }

        private enum State
        {
            Unknown,
            Start,
            CheckingDocument,
            Execution,
            AfterExecution,
            FinishError,
            FinishOk,
            RequestingSaveDocument,
            ExecutionWithoutSave,
            ReadOnlyBeforeExecution,
        }


        private readonly StateManager<State, Result> sm;
        private readonly IRevertChecker checker;
        private readonly RevertAutoDriver driver;

        public RevertAuto(IRevertChecker checker, RevertAutoDriver driver)
        {
            this.checker = checker;
            this.driver = driver;

            sm = new StateManager<State, Result>(State.Start);
        }

        public Result CurrentResult
        {
            get { return sm.CurrentResult; }
        }

        public bool IsSuccessResult
        {
            get { return sm.CurrentResult == Result.Success; }
        }

        public CommonAutoRequest CurrentRequest
        {
            get { return sm.CurrentRequest; }
        }

        public bool ExecuteStep()
        {
            switch (sm.CurrentState)
            {
                case State.Start:
                    if (checker.IsDocumentOpenedByUrl())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorOpenedByUrl);
                    }
                    else
                    {
                        sm.MoveToState(State.CheckingDocument);
                    }
                    break;
                case State.CheckingDocument:

                    if (!checker.HasAnyDocument())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNoOpenDocument);
                    }
                    else if (checker.IsNewDocument())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNewDocNotUnderSvn);
                    }
                    else if (!checker.IsSupportedDocumentFormat())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
                    }
                    else
                    {
                        sm.MoveToState(State.RequestingSaveDocument);
                    }
                    break;
                case State.RequestingSaveDocument:

                    // The read-only test splits the two paths; only writable documents get a
                    // DocumentSave request before Execution.
                    if (checker.IsReadOnlyDocument())
                    {
                        sm.MoveToState(State.ExecutionWithoutSave);
                    }
                    else
                    {
                        sm.MoveToStateWithRequest(State.Execution, CommonAutoRequest.DocumentSave);
                    }
                    break;
                case State.ExecutionWithoutSave:

                    // Unsaved edits count as a change only on this path, since a read-only
                    // document is never saved first.
                    if (!checker.HasDocumentAnyUnsavedChanges() && !checker.IsDocumentInConflictingState() && !checker.HasDocumentAnyModifications() && !checker.ArePropertiesModified())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocIsNotModified);
                    }
                    else
                    {
                        // Here the change test comes before the versioning test, the reverse of
                        // Execution: an unmodified, unversioned document reports
                        // ErrorDocIsNotModified here, while the writable path would report
                        // ErrorActiveDocNotUnderSvn.
                        if (!checker.IsDocumentUnderSvn())
                        {
                            sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
                        }
                        else if (!driver.GetUserConfirmation())
                        {
                            sm.MoveToStateWithResult(State.FinishError, Result.ErrorOperationCancelledByUser);
                        }
                        else
                        {
                            // Once confirmed, the edits are set aside first, and the revert
                            // request is issued on the next call from ReadOnlyBeforeExecution.
                            sm.MoveToStateWithRequest(State.ReadOnlyBeforeExecution, CommonAutoRequest.DocumentUnblockSaveToTemp);
                        }
                    }
                    break;
                case State.ReadOnlyBeforeExecution:
                    sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnRevertIfChangesPersit);
                    break;
                case State.Execution:

                    // This runs after the save request, so unsaved edits need no separate test on
                    // this path.
                    if (!checker.IsDocumentUnderSvn())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
                    }
                    else if (!checker.IsDocumentInConflictingState() && !checker.HasDocumentAnyModifications() && !checker.ArePropertiesModified())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocIsNotModified);
                    }
                    else if (!driver.GetUserConfirmation())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorOperationCancelledByUser);
                    }
                    else
                    {
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnRevert);
                    }
                    break;
                case State.AfterExecution:
                    sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    break;
                case State.FinishError:
                    return false;
                case State.FinishOk:
                    if (sm.CurrentResult != Result.Success)
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    return false;
                default:
                    throw new UnknownEnumValueException(sm.CurrentState);
            }
            return true;
        }
    }


    public class RevertAutoDriver
    {
        private readonly IUserInteractionController uic;

        public RevertAutoDriver(IUserInteractionController uic)
        {
            this.uic = uic;
        }

        /// <summary>
        /// Only a Yes answer confirms; any other DialogResult counts as a refusal. The method is
        /// virtual, so a subclass can supply the answer.
        /// </summary>
        public virtual bool GetUserConfirmation()
        {
            return uic.ShowQuestion(UIResources.RevertConfirmation) == DialogResult.Yes;
        }
    }
}
