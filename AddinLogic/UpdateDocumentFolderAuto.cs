/*
 * Runs an SVN update of the folder that holds the active document, one state transition per
 * ExecuteStep call. It follows the document update's pattern with two differences: the user must
 * confirm the folder update first, and the outcome is read afterwards from the status watcher
 * through UpdateFolderAutoDriver. Every path ends in the single Finish state, and the result set
 * on the way there tells success from error.
 */
using System;
using Utils.Exceptions;

namespace Addin.Logic
{
    public class UpdateDocumentFolderAuto : IAuto<UpdateDocumentFolderAuto.Result>
    {
        #region enum Result

        public enum Result
        {
            Unknown,
            ErrorNoOpenDocument,
            ErrorNewDocNotUnderSvn,
            ErrorDocumentFolderNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorWorkingCopyIsLocked,
            ErrorOperationCancelledByUser,
            ErrorInOperationLog,
            ErrorOpenedByUrl,

            SuccessNoChanges,
            SuccessWithChanges
        }

        #endregion

        #region enum State

        private enum State
        {
            Unknown,
            Start,
            CheckingDocumentBaseProperties,
            Execution,
            Finish,
            RequestingSaveDocument,
            CheckingDocumentRemoteChanges,
            CheckingDocumentStatus,
            CheckingDocumentFormat,
            CheckingDocumentConflictsAfterExecution,
            GettingUserConfirmation,
            CheckingStatusWatcher,
            CheckingIsDocumentFolderUnderSvn
        }

        #endregion

        private readonly StateManager<State, Result> sm;
        private readonly IUpdateChecker checker;
        /// <summary>
        /// A plain AutoDriver is not enough, because this flow also needs the folder confirmation
        /// prompt and the status-watcher queries.
        /// </summary>
        private readonly UpdateFolderAutoDriver driver;

        public UpdateDocumentFolderAuto(IUpdateChecker checker, UpdateFolderAutoDriver driver)
        {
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
            // There are two success values, so both are tested; every other result, including
            // Unknown, counts as failure.
            get { return this.sm.CurrentResult == Result.SuccessNoChanges || this.sm.CurrentResult == Result.SuccessWithChanges; }
        }

        public CommonAutoRequest CurrentRequest
        {
            get { return this.sm.CurrentRequest; }
        }

        /// <summary>
        /// Returns true after each transition and false only in Finish. Without conflicts, a
        /// successful run passes Start, CheckingDocumentBaseProperties, CheckingDocumentFormat,
        /// CheckingIsDocumentFolderUnderSvn, GettingUserConfirmation, CheckingDocumentStatus,
        /// CheckingDocumentRemoteChanges, RequestingSaveDocument, Execution,
        /// CheckingDocumentConflictsAfterExecution and CheckingStatusWatcher into Finish: eleven
        /// true steps, then false.
        /// </summary>
        public bool ExecuteStep()
        {
            switch (this.sm.CurrentState)
            {
                case State.Start:
                    // Checked first, so a document opened by URL fails before any other property
                    // is read.
                    if (this.checker.IsDocumentOpenedByUrl())
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.ErrorOpenedByUrl);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingDocumentBaseProperties);
                    }
                    break;
                case State.CheckingDocumentBaseProperties:
                    if (!this.checker.HasAnyDocument())
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.ErrorNoOpenDocument);
                    }
                    else if (this.checker.IsNewDocument())
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.ErrorNewDocNotUnderSvn);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingDocumentFormat);
                    }
                    break;
                case State.CheckingDocumentFormat:
                    if (!this.checker.IsSupportedDocumentFormat())
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.ErrorUnsupportedDocFormat);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingIsDocumentFolderUnderSvn);
                    }
                    break;
                case State.CheckingIsDocumentFolderUnderSvn:
                    // The folder, not the document itself, must be under SVN; this flow has no
                    // document-level SVN check.
                    if (this.checker.IsDocumentFolderUnderSvn())
                    {
                        this.sm.MoveToState(State.GettingUserConfirmation);
                    }
                    else
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.ErrorDocumentFolderNotUnderSvn);
                    }
                    break;
                case State.GettingUserConfirmation:
                    // Asked before any conflict check or save, so declining leaves the document
                    // untouched and ends with ErrorOperationCancelledByUser.
                    var userConfirmationResult = this.driver.GetUserConfirmationToUpdateDocumentFolder();
                    switch (userConfirmationResult)
                    {
                        case UpdateFolderAutoDriver.UpdateFolderRequestResult.UpdateFolder:
                            this.sm.MoveToState(State.CheckingDocumentStatus);
                            break;
                        case UpdateFolderAutoDriver.UpdateFolderRequestResult.Cancel:
                            this.sm.MoveToStateWithResult(State.Finish, Result.ErrorOperationCancelledByUser);
                            break;
                        default:
                            // Any value other than the two mapped ones throws.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case State.CheckingDocumentStatus:
                    // Stays in place while the document is in conflict, issuing
                    // SvnResolveConflicts again on each step until the check comes back clear.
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
                    // Advances without any check or request.
                    this.sm.MoveToState(State.RequestingSaveDocument);
                    break;
                case State.RequestingSaveDocument:
                    if (this.checker.IsReadOnlyDocument())
                    {
                        if (this.checker.HasDocumentAnyUnsavedChanges())
                        {
                            var result = this.driver.GetUserConfirmationToSaveChangesInReadOnlyDocument();
                            switch (result)
                            {
                                // Unlike the document update, choosing to save here is reported as
                                // ErrorOperationCancelledByUser, though a DocumentSave request is
                                // still issued.
                                case UpdateFolderAutoDriver.SaveRequestResult.SaveChanges:
                                    // cancel update and save modifications to the new document with another file name
                                    this.sm.MoveToStateWithResultAndRequest(State.Finish,
                                        Result.ErrorOperationCancelledByUser,
                                        CommonAutoRequest.DocumentSave);
                                    break;
                                case UpdateFolderAutoDriver.SaveRequestResult.DontSaveChanges:
                                    // discard changes an continue
                                    this.sm.MoveToStateWithRequest(State.Execution, CommonAutoRequest.DocumentUnblockSaveToTemp);
                                    break;
                                case UpdateFolderAutoDriver.SaveRequestResult.Cancel:
                                default:
                                    this.sm.MoveToStateWithResult(State.Finish, Result.ErrorOperationCancelledByUser);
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
                        // A writable document is saved as part of entering Execution.
                        this.sm.MoveToStateWithRequest(State.Execution, CommonAutoRequest.DocumentSave);
                    }
                    break;
                case State.Execution:
                    // Only the parent directory lock is checked before SvnUpdateDocumentFolder is
                    // issued.
                    if (this.checker.IsParentDirLocked())
                    {
                        this.sm.MoveToStateWithResult(State.Finish,  Result.ErrorWorkingCopyIsLocked);
                    } 
                    else
                    {
                        this.sm.MoveToStateWithRequest(State.CheckingDocumentConflictsAfterExecution, CommonAutoRequest.SvnUpdateDocumentFolder); 
                    }
                    break;
                case State.CheckingDocumentConflictsAfterExecution:
                    // Remaining conflicts get a single resolve request; the flow reaches
                    // CheckingStatusWatcher either way.
                    if (this.checker.IsDocumentInConflictingState())
                    {
                        this.sm.MoveToStateWithRequest(State.CheckingStatusWatcher, CommonAutoRequest.SvnResolveConflicts);
                    }
                    else
                    {
                        this.sm.MoveToState(State.CheckingStatusWatcher);
                    }
                    break;
                case State.CheckingStatusWatcher:
                    // Errors outrank changes: a report with both errors and changes gives
                    // ErrorInOperationLog. With no errors, HasChanges picks SuccessWithChanges
                    // over SuccessNoChanges.
                    if (this.driver.WereErrors())
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.ErrorInOperationLog);
                    } 
                    else if (this.driver.WereChanges())
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.SuccessWithChanges);
                    }
                    else
                    {
                        this.sm.MoveToStateWithResult(State.Finish, Result.SuccessNoChanges);
                    }
                    break;
                case State.Finish:
                    // Unlike the other update automata, there is no result guard here, because
                    // Finish serves both outcomes.
                    return false;
                default:
                    // Unknown is never entered, so reaching it throws.
                    throw new UnknownEnumValueException(this.sm.CurrentState);
            }

            return true;
        }
    }
}
