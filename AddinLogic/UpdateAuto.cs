/*
 * Drives an SVN update of the active document as a chain of states, making one transition per
 * ExecuteStep call. Each step runs one IUpdateChecker check and then advances, stays in place
 * while issuing a request, or moves to FinishError or FinishOk with a result. A request set during
 * a move is exposed through CurrentRequest. The user is asked something only for a read-only
 * document with unsaved changes, through AutoDriver. Stepping goes on until ExecuteStep returns
 * false.
 */
using System;
using Resources;
using Utils.Exceptions;

namespace Addin.Logic
{
    public class UpdateAuto : IAuto<UpdateAuto.Result>
    {
        #region Result enum

        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorActiveDocNotUnderSvn,
            ErrorNewDocNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorWorkingCopyIsLocked,
            ErrorOperationCancelledByUser,
            ErrorOpenedByUrl,
            ErrorUpdateCancelledChangesSavedToAnotherFile
        }

        #endregion

        #region State enum

        private enum State
        {
            Unknown,
            Start,
            CheckingDocumentBaseProperties,
            Execution,
            BeforeFinishOk,
            FinishError,
            FinishOk,
            RequestingSaveDocument,
            CheckingDocumentRemoteChanges,
            CheckingDocumentStatus,
            CheckingDocumentFormat,
            CheckingDocumentConflictsAfterExecution
        }

        #endregion

        private readonly StateManager<State, Result> sm;
        private readonly IUpdateChecker checker;
        /// <summary>
        /// Supplies the save-or-discard prompt used in RequestingSaveDocument.
        /// </summary>
        private readonly AutoDriver driver;

        public UpdateAuto(IUpdateChecker checker, AutoDriver driver)
        {
            // Null dependencies are rejected here because ExecuteStep uses both of them without
            // checks.
            if (checker == null)
            {
                throw new ArgumentNullException("checker");
            }
            this.checker = checker;

            if (driver == null)
            {
                throw new ArgumentNullException("driver");
            }
            this.driver = driver;

            this.sm = new StateManager<State, Result>(State.Start);
        }

        public Result CurrentResult
        {
            get { return this.sm.CurrentResult; }
        }

        public bool IsSuccessResult
        {
            get { return this.sm.CurrentResult == Result.Success; }
        }

        public CommonAutoRequest CurrentRequest
        {
            get { return this.sm.CurrentRequest; }
        }

        /// <summary>
        /// Returns true after any transition, including a move back into the same state, and false
        /// in either finish state. Without conflicts, the normal path runs Start,
        /// CheckingDocumentBaseProperties, CheckingDocumentFormat, CheckingDocumentStatus,
        /// CheckingDocumentRemoteChanges, RequestingSaveDocument, Execution,
        /// CheckingDocumentConflictsAfterExecution, BeforeFinishOk and FinishOk: nine true steps,
        /// then false.
        /// </summary>
        public bool ExecuteStep()
        {
            switch (this.sm.CurrentState)
            {
                case State.Start:
                    // This check comes before all others, so a document opened by URL fails with
                    // ErrorOpenedByUrl whatever its other properties are.
                    if (this.checker.IsDocumentOpenedByUrl())
                    {
                        this.sm.MoveToStateWithResult(State.FinishError, Result.ErrorOpenedByUrl);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingDocumentBaseProperties);
                    }
                    break;
                case State.CheckingDocumentBaseProperties:
                    if (!this.checker.HasAnyDocument())
                    {
                        this.sm.MoveToStateWithResult(State.FinishError, Result.ErrorNoOpenDocument);
                    }
                    else if (this.checker.IsNewDocument())
                    {
                        this.sm.MoveToStateWithResult(State.FinishError, Result.ErrorNewDocNotUnderSvn);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingDocumentFormat);
                    }
                    break;
                case State.CheckingDocumentFormat:
                    if (!this.checker.IsSupportedDocumentFormat())
                    {
                        this.sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingDocumentStatus);
                    }
                    break;
                case State.CheckingDocumentStatus:
                    // While the document stays in conflict, the state does not change: each step
                    // issues SvnResolveConflicts again and re-checks, so progress depends on the
                    // conflict being cleared between steps.
                    if (this.checker.IsDocumentInConflictingState())
                    {
                        this.sm.MoveToStateWithRequest(State.CheckingDocumentStatus, CommonAutoRequest.SvnResolveConflicts);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingDocumentRemoteChanges);
                    }
                    break;
                case State.CheckingDocumentRemoteChanges:
                    // Moves on without any check or request.
                    this.sm.MoveToState(State.RequestingSaveDocument);
                    break;
                case State.RequestingSaveDocument:
                    // A writable document is always saved before the update; a read-only one with
                    // no unsaved edits goes on unchanged.
                    if (this.checker.IsReadOnlyDocument())
                    {
                        if (this.checker.HasDocumentAnyUnsavedChanges())
                        {
                            AutoDriver.SaveRequestResult result = this.driver.GetUserConfirmationToSaveChangesInReadOnlyDocument();
                            switch (result)
                            {
                                // Choosing to save ends the update with
                                // ErrorUpdateCancelledChangesSavedToAnotherFile but still issues
                                // DocumentSave.
                                case AutoDriver.SaveRequestResult.SaveChanges:
                                    // cancel update and save modifications to the new document with another file name
                                    this.sm.MoveToStateWithResultAndRequest(State.FinishError,
                                        Result.ErrorUpdateCancelledChangesSavedToAnotherFile,
                                        CommonAutoRequest.DocumentSave);
                                    break;
                                case AutoDriver.SaveRequestResult.DontSaveChanges:
                                    // discard changes an continue
                                    this.sm.MoveToStateWithRequest(State.Execution, CommonAutoRequest.DocumentUnblockSaveToTemp);
                                    break;
                                case AutoDriver.SaveRequestResult.Cancel:
                                default:
                                    this.sm.MoveToStateWithResult(State.FinishError, Result.ErrorOperationCancelledByUser);
                                    break;
                            }
                        }
                        else
                        {
                            this.sm.MoveToState(State.Execution);
                        }
                    }
                    else
                    {
                        // The save request and the move into Execution happen in one step.
                        this.sm.MoveToStateWithRequest(State.Execution, CommonAutoRequest.DocumentSave);
                    }
                    break;
                case State.Execution:
                    // SVN membership and the parent directory lock are checked only here, after
                    // the save request, in that order.
                    if (!this.checker.IsDocumentUnderSvn())
                    {
                        this.sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
                    }
                    else if (this.checker.IsParentDirLocked())
                    {
                        this.sm.MoveToStateWithResult(State.FinishError, Result.ErrorWorkingCopyIsLocked);
                    }
                    else if (this.checker.HasDocumentAnyModifications())
                    {
                        this.sm.MoveToStateWithRequest(State.CheckingDocumentConflictsAfterExecution,
                            CommonAutoRequest.SvnUpdateModifiedDocument);
                    }
                    else
                    {
                        this.sm.MoveToStateWithRequest(State.CheckingDocumentConflictsAfterExecution,
                            CommonAutoRequest.SvnUpdateNonModifiedDocument);
                    }
                    break;
                case State.CheckingDocumentConflictsAfterExecution:
                    // Conflicts left by the update get a single SvnResolveConflicts request;
                    // unlike CheckingDocumentStatus this state does not loop, and the flow reaches
                    // BeforeFinishOk either way.
                    if (this.checker.IsDocumentInConflictingState())
                    {
                        this.sm.MoveToStateWithRequest(State.BeforeFinishOk, CommonAutoRequest.SvnResolveConflicts);
                    }
                    else
                    {
                        this.sm.MoveToState(State.BeforeFinishOk);
                    }
                    break;
                case State.BeforeFinishOk:
                    // Success is assigned only here, which the FinishOk guard relies on.
                    this.sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    break;
                case State.FinishError:
                    return false;
                case State.FinishOk:
                    // FinishOk must carry Success; anything else throws DeveloperException instead
                    // of returning false.
                    if (this.sm.CurrentResult != Result.Success)
                    {
                        throw new DeveloperException("Invalid result at finish state: {0}", this.sm.CurrentResult);
                    }
                    return false;
                default:
                    throw new UnknownEnumValueException(this.sm.CurrentState);
            }

            return true;
        }

    }
}
