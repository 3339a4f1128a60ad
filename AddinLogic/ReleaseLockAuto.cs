/*
 * Releases the active document's lock as a step-driven state machine: the caller calls ExecuteStep
 * repeatedly until it returns false. Each step either leaves a CommonAutoRequest in CurrentRequest
 * (save the document, release the lock) or records a Result. StateManager holds the state, the
 * request and the result. The Start step runs every pre-check through the checker in a fixed order
 * and, when changes are unsaved under svn:needs-lock, asks the user through the driver. Later
 * steps only chain the save to the release and then report Success.
 */
using Addin.Logic.Automata;
using Utils.Exceptions;

namespace Addin.Logic
{
    /// <summary>
    /// Releases the lock the user holds on the open document. With svn:needs-lock the file turns
    /// read-only, so the document is closed for the release and reopened; its unsaved changes are
    /// either saved first, discarded, or the operation is cancelled, as the user chooses.
    /// </summary>
    public class ReleaseLockAuto : IAuto<ReleaseLockAuto.Result>
    {
        /// <summary>
        /// Every error value is set in the Start step; Success is set only by the AfterExecution
        /// step.
        /// </summary>
        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorNewDocNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorActiveDocNotUnderSvn,
            ErrorDocumentWasNotLocked,
            OperationCancelledByUser,
            ErrorOpenedByUrl,
        }

        /// <summary>
        /// ReleasingSaved follows a save request and issues the release; AfterExecution follows a
        /// release request and turns it into Success.
        /// </summary>
        private enum State
        {
            Unknown,
            Start,
            ReleasingSaved,
            AfterExecution,
            FinishError,
            FinishOk,
        }

        private readonly StateManager<State, Result> sm;
        private readonly ILockChecker checker;
        private readonly LockAutoDriver driver;

        public ReleaseLockAuto(ILockChecker checker, LockAutoDriver driver)
        {
            this.checker = checker;
            this.driver = driver;
            sm = new StateManager<State, Result>(State.Start);
        }

        public Result CurrentResult
        {
            get { return sm.CurrentResult; }
        }

        /// <summary>
        /// Stays false until the step after the release request has run, so it is false while the
        /// flow is still pending.
        /// </summary>
        public bool IsSuccessResult
        {
            get { return sm.CurrentResult == Result.Success; }
        }

        public CommonAutoRequest CurrentRequest
        {
            get { return sm.CurrentRequest; }
        }

        /// <summary>
        /// Trace for a locked needs-lock document whose changes the user saves: step 1 requests
        /// DocumentSave and moves to ReleasingSaved; step 2 requests SvnReleaseLock; step 3 records
        /// Success in FinishOk. All three return true, and step 4 returns false.
        /// </summary>
        public bool ExecuteStep()
        {
            switch (sm.CurrentState)
            {
                case State.Start:
                    // The first failing check decides the result. A document opened by URL reports
                    // ErrorOpenedByUrl before anything else is checked, and IsNewDocument is asked
                    // only once a document is known to exist.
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
                    else if (!checker.IsDocumentSvnLocked())
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocumentWasNotLocked);
                    else if (!checker.IsSvnNeedsLock())
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnReleaseLockNoUnblock);
                    else if (!checker.HasDocumentAnyUnsavedChanges())
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnReleaseLock);
                    else
                    {
                        switch (driver.GetUserConfirmationToSaveChangesInReadOnlyDocument())
                        {
                            case AutoDriver.SaveRequestResult.SaveChanges:
                                // The save comes first; the release follows in the ReleasingSaved
                                // step.
                                sm.MoveToStateWithRequest(State.ReleasingSaved, CommonAutoRequest.DocumentSave);
                                break;
                            case AutoDriver.SaveRequestResult.DontSaveChanges:
                                // Releasing without saving means the unsaved changes are lost when
                                // the document is closed and reopened for the release.
                                sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnReleaseLock);
                                break;
                            default:
                                // Cancel, or any other answer from the driver, ends without any
                                // request.
                                sm.MoveToStateWithResult(State.FinishError, Result.OperationCancelledByUser);
                                break;
                        }
                    }
                    break;
                case State.ReleasingSaved:
                    sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnReleaseLock);
                    break;
                case State.AfterExecution:
                    sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    break;
                case State.FinishError:
                    // A finished machine stays finished: further calls keep returning false and
                    // keep the recorded result.
                    return false;
                case State.FinishOk:
                    // FinishOk is entered only together with Success, so any other result here
                    // means the state manager was driven wrongly.
                    if (sm.CurrentResult != Result.Success)
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    return false;
                default:
                    // Reached only for a State value that has no case above.
                    throw new UnknownEnumValueException(sm.CurrentState);
            }
            return true;
        }
    }
}
