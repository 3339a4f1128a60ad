/*
 * Runs a cleanup of the document's parent directory as a state machine in which each ExecuteStep
 * call makes one transition. The checks go in order: opened by URL, open document, new document,
 * supported format, then folder under Subversion. The first failure ends in FinishError with a
 * matching Result. When all pass, the machine does not clean up itself; it exposes a cleanup
 * request through CurrentRequest, and the following step only records Success.
 */
using Addin.Logic.Automata;
using Utils.Exceptions;

namespace Addin.Logic
{
    public class CleanupAuto : IAuto<CleanupAuto.Result>
    {
        private readonly StateManager<State, Result> sm;
        private readonly ICleanupChecker checker;

        public CleanupAuto(ICleanupChecker checker)
        {
            this.checker = checker;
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

        /// <summary>
        /// Returns true after a transition and false in a finish state, so a caller loops until
        /// false. For an open, supported, non-new document not opened by URL whose folder is under
        /// Subversion, the path is Start, CheckingDocument, CheckingDocumentFormat, Execution
        /// (request set), AfterExecution, FinishOk: five true returns, then false.
        /// </summary>
        public bool ExecuteStep()
        {
            switch (sm.CurrentState)
            {
                case State.Start:
                    // The URL test comes first because IsDocumentOpenedByUrl accepts a missing
                    // document, while IsNewDocument in the next state throws on null and so must
                    // follow HasAnyDocument.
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
                    else
                    {
                        sm.MoveToState(State.CheckingDocumentFormat);
                    }
                    break;

                case State.CheckingDocumentFormat:
                    if (!checker.IsSupportedDocumentFormat())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
                    }
                    else
                    {
                        sm.MoveToState(State.Execution);
                    }
                    break;

                case State.Execution:
                    if (!checker.IsDocumentFolderUnderSvn())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocFolderNotUnderSvn);
                    }
                    else if (checker.IsParentDirLocked())
                    {
                        // A locked parent directory gets the plain cleanup request; otherwise the
                        // NoUnblock variant is used. Either way the document checks have already
                        // passed.
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnCleanupParentDir);
                    }
                    else
                    {
                        sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnCleanupParentDirNoUnblock);
                    }
                    break;
                        
                case State.AfterExecution:
                    sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    break;

                case State.FinishError:
                    return false;

                case State.FinishOk:
                    // Reaching FinishOk with any result other than Success means a transition was
                    // inconsistent, so it throws.
                    if (sm.CurrentResult != Result.Success)
                    {
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    }
                    return false;
                
                // Unknown is never entered by the transitions above, so being in it ends here with
                // an exception.
                default:
                    throw new UnknownEnumValueException(sm.CurrentState);
            }

            return true;
        }

        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorNewDocNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorOpenedByUrl,
            ErrorActiveDocFolderNotUnderSvn,
        }

        /// <summary>
        /// Declaration order differs from run order: CheckingDocumentFormat is declared last but
        /// runs between CheckingDocument and Execution.
        /// </summary>
        private enum State
        {
            Unknown,
            Start,
            CheckingDocument,

            Execution,
            AfterExecution,
            
            FinishError,
            FinishOk,
            CheckingDocumentFormat,
        }
    }
}
