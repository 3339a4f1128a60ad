/*
 * Resolves conflicts in the open document through a step-by-step state machine. Each ExecuteStep
 * call checks the document via the checker, may consult the driver, and moves the StateManager,
 * sometimes leaving a request in CurrentRequest. The document must exist, must not be new, must be
 * in a supported format, must be under Subversion and must actually be in conflict; any failed
 * check ends in FinishError with its own result. On success the request issued in Execution names
 * the resolution method, chosen either through the multi-editing setting or by the driver.
 */
using Utils.Exceptions;
namespace Addin.Logic
{
    public class ResolveConflictsAuto : IAuto<ResolveConflictsAuto.Result>
    {
        private readonly StateManager<ResolveConflictsAuto.State, ResolveConflictsAuto.Result> sm;
        private readonly IResolveConflictsChecker checker;
        private readonly AutoDriver driver;
        /// <summary>
        /// Merging is used only when this flag is true and the checker also allows multi-editing.
        /// </summary>
        private readonly bool useMultiEditingIfAllowed;

        public ResolveConflictsAuto(IResolveConflictsChecker checker, AutoDriver driver, bool useMultiEditingIfAllowed)
        {
            this.checker = checker;
            this.driver = driver;
            this.useMultiEditingIfAllowed = useMultiEditingIfAllowed;
            sm = new StateManager<ResolveConflictsAuto.State, ResolveConflictsAuto.Result>(State.Start);
        }

        public Result CurrentResult
        {
            get { return sm.CurrentResult; }
        }

        public bool IsSuccessResult
        {
            // Only Success counts as success here.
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

                    // The checks run in order, so a new document in an unsupported format reports
                    // ErrorNewDocument, not ErrorUnsupportedDocFormat.
                    if (!checker.HasAnyDocument())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNoOpenDocument);
                    }
                    else if (checker.IsNewDocument())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNewDocument);
                    }
                    else if (!checker.IsSupportedDocumentFormat())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
                    }
                    else if (checker.IsReadOnlyDocument())
                    {
                        // A read-only document without unsaved changes goes straight to the
                        // Subversion checks, with no save request.
                        if (checker.HasDocumentAnyUnsavedChanges() == false)
                        {
                            sm.MoveToState(State.CheckingSvnInfo);
                        }
                        else
                        {
                            var result = driver.GetUserConfirmationToSaveChangesInReadOnlyDocument();
                            switch (result)
                            {
                                case AutoDriver.SaveRequestResult.SaveChanges:
                                    // Choosing to save ends the run here: the result is
                                    // ErrorOperationCancelledByUser with DocumentSave left as the
                                    // pending request, and no resolution step follows.
                                    sm.MoveToStateWithResultAndRequest(State.FinishError, Result.ErrorOperationCancelledByUser,
                                        CommonAutoRequest.DocumentSave);
                                    break;
                                case AutoDriver.SaveRequestResult.DontSaveChanges:
                                    // The changes are put aside, then the under-Subversion and
                                    // conflict checks run as on the other paths.
                                    sm.MoveToStateWithRequest(State.CheckingSvnInfo, CommonAutoRequest.DocumentUnblockSaveToTemp);
                                    break;
                                case AutoDriver.SaveRequestResult.Cancel:
                                // Cancel and any unrecognised answer both end as cancelled by the
                                // user.
                                default:
                                    sm.MoveToStateWithResult(State.FinishError, Result.ErrorOperationCancelledByUser);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        sm.MoveToState(State.RequestingSaveDocument);
                    }
                    break;
                case State.RequestingSaveDocument:
                    // A writable document always gets a DocumentSave request before the Subversion
                    // checks.
                    sm.MoveToStateWithRequest(State.CheckingSvnInfo, CommonAutoRequest.DocumentSave);
                    break;
                case State.CheckingSvnInfo:
                    // An unversioned file reports ErrorActiveDocNotUnderSvn; a versioned file with
                    // no conflict reports ErrorActiveDocNotInConflictState.
                    if (!checker.IsDocumentUnderSvn())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
                    }
                    else if (!checker.IsDocumentInConflictingState())
                    {
                        sm.MoveToStateWithResult(State.FinishError,
                            Result.ErrorActiveDocNotInConflictState);
                    }
                    else
                    {
                        sm.MoveToState(State.Execution);
                    }
                    break;
                case State.Execution:


                    // Example: with useMultiEditingIfAllowed true and AllowMultiEditing true, the
                    // request is SvnResolveConflictsUsingMergeTheirToMine; if either is false, the
                    // driver fills in the request through its out parameter.
                    if (useMultiEditingIfAllowed && checker.AllowMultiEditing())
                    {
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnResolveConflictsUsingMergeTheirToMine);
                    }
                    else
                    {
                        CommonAutoRequest request;
                        driver.GetResolveConflictsRequest(out request);
                        sm.MoveToStateWithRequest(State.AfterExecution, request);
                    }
                    break;
                case State.AfterExecution:
                    sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    break;
                case State.FinishError:
                    return false;
                case State.FinishOk:
                    // Reaching FinishOk with any result other than Success throws
                    // DeveloperException.
                    if (sm.CurrentResult != Result.Success)
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    return false;
                default:
                    throw new UnknownEnumValueException(sm.CurrentState);
            }
            return true;
        }

        private enum State
        {
            Unknown,
            Start,
            Execution,
            FinishError,
            FinishOk,
            CheckingDocument,
            RequestingSaveDocument,
            CheckingSvnInfo,
            AfterExecution,
        }

        /// <summary>
        /// Unknown is first, so it is the default(Result) that StateManager assigns on transitions
        /// that carry no result.
        /// </summary>
        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorUnsupportedDocFormat,
            ErrorActiveDocNotUnderSvn,
            UserCancelled,
            ErrorActiveDocNotInConflictState,
            ErrorNewDocument,
            ErrorOperationCancelledByUser,
            ErrorOpenedByUrl,
        }
    }
}
