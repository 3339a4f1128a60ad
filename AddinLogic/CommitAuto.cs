/*
 * Commits the open document through a step-by-step state machine. Each ExecuteStep call inspects
 * the document through the checker, may ask the user through the driver, and moves the
 * StateManager to the next state, sometimes leaving a request in CurrentRequest. Passing checks
 * lead through saving the document (or setting aside a read-only document's edits), resolving
 * conflicts or adding the file to Subversion, and correcting the MIME type, then to a commit
 * request. ExecuteStep returns true after each move and false once a finish state is reached,
 * where CurrentResult holds the outcome.
 */
using System;
using Utils.Exceptions;

namespace Addin.Logic
{
    public class CommitAuto : IAuto<CommitAuto.Result>
    {
        /// <summary>
        /// Unknown is the first member and so equals default(Result), which StateManager stores on
        /// every transition that names no result.
        /// </summary>
        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorDocIsNotModified,
            ErrorUnsupportedDocFormat,
            ErrorDocumentIsNotUnderSvnAndIsInTreeConflict,
            ErrorOperationCancelledByUser,
            SuccessNoChangesAfterConflict,
            ErrorOpenedByUrl,
        }

        public enum State
        {
            Unknown,
            Start,
            CheckingDocument,
            CheckingCommitConditions,
            RequestingSaveDocument,
            CheckingSvnInfo,
            CheckingDocumentMimeType,
            BeforeExecution,
            Execution,
            FinishError,
            FinishOk,
            AfterExecution,
            ReplaceDocumentWithTemp,
        }

        /// <summary>
        /// Holds the state, the pending request and the result; each transition replaces all three,
        /// so a request stays visible only until the next ExecuteStep call.
        /// </summary>
        private StateManager<State, Result> sm;
        private readonly ICommitChecker checker;
        private readonly CommitAutoDriver driver;
        /// <summary>
        /// Set when CheckingSvnInfo issues a conflict-resolution request, so that a later pass
        /// finding no changes ends in SuccessNoChangesAfterConflict rather than
        /// ErrorDocIsNotModified.
        /// </summary>
        private bool wasInConflictedState;

        public CommitAuto(ICommitChecker checker, CommitAutoDriver driver)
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
        /// Both success results count, so a commit whose conflict resolution left nothing to commit
        /// still succeeds.
        /// </summary>
        public bool IsSuccessResult
        {
            get { return sm.CurrentResult == Result.Success || sm.CurrentResult == Result.SuccessNoChangesAfterConflict; }
        }

        public CommonAutoRequest CurrentRequest
        {
            get { return sm.CurrentRequest; }
        }

        /// <summary>
        /// Moves one state per call. Example for a writable, modified, versioned document with a
        /// correct MIME type: nine calls return true, entering CheckingDocument,
        /// CheckingCommitConditions, RequestingSaveDocument, CheckingSvnInfo with a DocumentSave
        /// request, CheckingDocumentMimeType, BeforeExecution, Execution, AfterExecution with an
        /// SvnCommit request, and FinishOk with Success; the tenth call returns false.
        /// </summary>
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
                    else if (!checker.IsNewDocument() && !checker.IsSupportedDocumentFormat())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
                    }
                    else if (checker.IsReadOnlyDocument())
                    {
                        // A read-only document with edits needs the user's choice about taking a
                        // lock; without edits it can only commit property changes.
                        if (checker.HasDocumentAnyModifications())
                        {
                            CommitAutoDriver.RequestResult res = driver.GetUserConfirmationToGetLockOnDocument();
                            switch (res)
                            {
                                case CommitAutoDriver.RequestResult.GetLock:
                                    sm.MoveToStateWithRequest(State.CheckingCommitConditions, CommonAutoRequest.SvnGetLockNoUnblock);
                                    break;
                                case CommitAutoDriver.RequestResult.DontGetLock:
                                    sm.MoveToState(State.CheckingCommitConditions);
                                    break;
                                case CommitAutoDriver.RequestResult.Cancel:
                                    sm.MoveToStateWithResult(State.FinishError, Result.ErrorOperationCancelledByUser);
                                    break;
                                default:
                                    // Any other driver answer throws instead of moving the state.
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                        else
                        {
                            if (checker.ArePropertiesModified())
                            {
                                // A read-only, unmodified document with changed properties jumps
                                // straight to FinishOk with Success and an SvnCommitNoUnblock
                                // request, bypassing the save, Subversion and MIME steps.
                                sm.MoveToStateWithResultAndRequest(State.FinishOk, Result.Success, CommonAutoRequest.SvnCommitNoUnblock);
                            }
                            else
                            {
                                sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocIsNotModified);
                            }
                        }
                    }
                    else
                    {
                        sm.MoveToState(State.CheckingCommitConditions);
                    }
                    break;
                case State.CheckingCommitConditions:

                    // No check runs here; the state only hands control on to the save step.
                    sm.MoveToState(State.RequestingSaveDocument);
                    break;
                case State.RequestingSaveDocument:

                    // The read-only test runs again here, after any lock request made in
                    // CheckingDocument has been issued.
                    if (checker.IsReadOnlyDocument())
                    {
                        if (checker.HasDocumentAnyModifications())
                        {
                            // Read-only edits are set aside through DocumentUnblockSaveToTemp, and
                            // the following step asks for ReplaceDocumentWithTemp before the
                            // Subversion checks.
                            sm.MoveToStateWithRequest(State.ReplaceDocumentWithTemp, CommonAutoRequest.DocumentUnblockSaveToTemp);
                        }
                        else
                        {
                            sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocIsNotModified);
                        }
                    }
                    else if (checker.IsNewDocument())
                    {
                        // A new document gets NewDocumentStartVersioning instead of a plain save.
                        sm.MoveToStateWithRequest(State.CheckingSvnInfo, CommonAutoRequest.NewDocumentStartVersioning);
                    }
                    else
                    {
                        sm.MoveToStateWithRequest(State.CheckingSvnInfo, CommonAutoRequest.DocumentSave);
                    }
                    break;
                case State.ReplaceDocumentWithTemp:
                    sm.MoveToStateWithRequest(State.CheckingSvnInfo, CommonAutoRequest.ReplaceDocumentWithTemp);
                    break;
                // This state can repeat: the conflict-resolution and SvnAdd requests both return
                // here, so the document is checked again after the caller acts on them.
                case State.CheckingSvnInfo:
                    if (checker.IsDocumentUnderSvn())
                    {
                        
                        if (checker.IsDocumentInConflictingState())
                        {
                            sm.MoveToStateWithRequest(State.CheckingSvnInfo, CommonAutoRequest.SvnResolveConflicts);
                            wasInConflictedState = true;
                        }
                        else if (checker.HasDocumentAnyModifications() || checker.ArePropertiesModified())
                        {
                            sm.MoveToState(State.CheckingDocumentMimeType);
                        }
                        else
                        {
                            if (wasInConflictedState)
                            {
                                sm.MoveToStateWithResult(State.FinishOk, Result.SuccessNoChangesAfterConflict);
                            }
                            else
                            {
                                sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocIsNotModified);
                            }
                        }
                    }
                    else if (checker.IsDocumentInTreeConflictState())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorDocumentIsNotUnderSvnAndIsInTreeConflict);
                    }
                    else if (!checker.IsDocumentScheduledToAddUnderSvn())
                    {
                        sm.MoveToStateWithRequest(State.CheckingSvnInfo, CommonAutoRequest.SvnAdd);
                    }
                    else
                    {
                        sm.MoveToState(State.CheckingDocumentMimeType);
                    }
                    break;
                case State.CheckingDocumentMimeType:

                    // An incorrect MIME type adds a DocumentSetCorrectMimeType request; both
                    // branches reach BeforeExecution.
                    if (!checker.IsCorrectMimeType())
                    {
                        sm.MoveToStateWithRequest(State.BeforeExecution, CommonAutoRequest.DocumentSetCorrectMimeType);
                    }
                    else
                    {
                        sm.MoveToState(State.BeforeExecution);
                    }
                    break;
                // BeforeExecution does no work of its own and costs one call before Execution
                // issues the commit request.
                case State.BeforeExecution:
                    sm.MoveToState(State.Execution);
                    break;
                case State.Execution:
                    sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnCommit);
                    break;
                case State.AfterExecution:
                    sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    break;
                case State.FinishError:
                    return false;
                case State.FinishOk:
                    // FinishOk must hold one of the two success results; anything else throws
                    // DeveloperException.
                    if (sm.CurrentResult != Result.Success && sm.CurrentResult != Result.SuccessNoChangesAfterConflict)
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    return false;
                default:
                    throw new UnknownEnumValueException(sm.CurrentState);
            }
            return true;
        }
    }
}
