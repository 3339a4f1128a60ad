/*
 * Decides the steps of taking an svn lock on the open document as a state machine. Each
 * ExecuteStep call makes one transition and returns true. A transition either records a final
 * result or sets CurrentRequest, which the caller carries out before the next step. Once a finish
 * state is reached, ExecuteStep returns false.
 */
using Addin.Logic.Automata;
using Utils.Exceptions;

namespace Addin.Logic
{
    /// <summary>
    /// Takes the lock of the open document. A read-only document (svn:needs-lock without the lock)
    /// is closed while locking and reopened writable; its unsaved changes are either kept through a
    /// temp copy, discarded, or the operation is cancelled, as the user chooses.
    /// </summary>
    public class GetLockAuto : IAuto<GetLockAuto.Result>
    {
        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorNewDocNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorActiveDocNotUnderSvn,
            ErrorDocumentIsAlreadyLockedByMe,
            ErrorOperationCancelledByUser,
            ErrorOpenedByUrl,
        }

        private enum State
        {
            Unknown,
            Start,
            LockingSavedToTemp,
            ReplacingDocumentWithTemp,
            AfterExecution,
            FinishError,
            FinishOk,
        }

        /// <summary>
        /// Holds the current state, result and request; it starts at Start with no result.
        /// </summary>
        private readonly StateManager<State, Result> sm;
        private readonly ILockChecker checker;
        private readonly LockAutoDriver driver;

        public GetLockAuto(ILockChecker checker, LockAutoDriver driver)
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
                // The checks run in this order and the first that fails decides the result. For
                // example, a document opened by URL reports ErrorOpenedByUrl before the open, new
                // or format checks are made.
                case State.Start:
                    // This check comes before HasAnyDocument, so the URL case is reported even if
                    // no other check would pass.
                    if (checker.IsDocumentOpenedByUrl())
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorOpenedByUrl);
                    else if (!checker.HasAnyDocument())
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNoOpenDocument);
                    else if (checker.IsNewDocument())
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNewDocNotUnderSvn);
                    else if (!checker.IsSupportedDocumentFormat())
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
                    else if (!checker.IsDocumentUnderSvn())
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
                    else if (checker.IsDocumentSvnLocked())
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocumentIsAlreadyLockedByMe);
                    else if (!checker.IsReadOnlyDocument())
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnGetLockNoUnblock);
                    else if (!checker.HasDocumentAnyUnsavedChanges())
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnGetLock);
                    else
                    {
                        // Any answer other than the two save choices, such as closing the prompt,
                        // cancels the operation.
                        switch (driver.GetUserConfirmationToSaveChangesInReadOnlyDocument())
                        {
                            case AutoDriver.SaveRequestResult.SaveChanges:
                                // The edits go to a temp copy, which replaces the file once it is
                                // locked and writable.
                                sm.MoveToStateWithRequest(State.LockingSavedToTemp, CommonAutoRequest.DocumentUnblockSaveToTemp);
                                break;
                            case AutoDriver.SaveRequestResult.DontSaveChanges:
                                sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnGetLock);
                                break;
                            default:
                                sm.MoveToStateWithResult(State.FinishError, Result.ErrorOperationCancelledByUser);
                                break;
                        }
                    }
                    break;
                case State.LockingSavedToTemp:
                    // Trace for saving changes: the first step requests DocumentUnblockSaveToTemp.
                    // The next steps request SvnGetLockNoUnblock and then ReplaceDocumentWithTemp.
                    // The fourth step sets Success, and the fifth returns false.
                    sm.MoveToStateWithRequest(State.ReplacingDocumentWithTemp, CommonAutoRequest.SvnGetLockNoUnblock);
                    break;
                case State.ReplacingDocumentWithTemp:
                    sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.ReplaceDocumentWithTemp);
                    break;
                case State.AfterExecution:
                    // Every successful path reaches this step, which records Success without any
                    // further request.
                    sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    break;
                case State.FinishError:
                    return false;
                case State.FinishOk:
                    // Reaching FinishOk with a result other than Success breaks the state
                    // machine's rules and throws.
                    if (sm.CurrentResult != Result.Success)
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    return false;
                default:
                    // Unknown and any unlisted state have no transition.
                    throw new UnknownEnumValueException(sm.CurrentState);
            }
            return true;
        }
    }
}
