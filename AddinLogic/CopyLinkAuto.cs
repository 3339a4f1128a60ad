/*
 * Copies the Subversion URL of the open document to the clipboard as a step-by-step state machine.
 * Each ExecuteStep call runs one group of checks through the ICopyLinkChecker, moving from Start
 * through CheckingDocument and CheckingDocumentFormat to Execution. A failed check ends in
 * FinishError with a specific error result. Otherwise CopyLinkAutoDriver puts the link on the
 * clipboard and the machine ends in FinishOk with Success. ExecuteStep returns true while steps
 * remain and false once a finish state is reached, so callers loop until it returns false and then
 * read CurrentResult.
 */
#region

using Utils.Exceptions;

#endregion

namespace Addin.Logic
{
    public class CopyLinkAuto : IAuto<CopyLinkAuto.Result>
    {
        #region Enums

        public enum Result
        {
            Unknown,
            Success,

            ErrorNoOpenDocument,
            ErrorNewDocHasNoLink,
            ErrorActiveDocNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorUnsupportedCopyLinkForFileProtocol,
            ErrorOpenedByUrl,
        }

        /// <summary>
        /// Each non-finish state does its checks in a single ExecuteStep call and then moves to the
        /// next state or to a finish state.
        /// </summary>
        private enum State
        {
            Start,
            CheckingDocument,
            CheckingDocumentFormat,
            Execution,
            FinishError,
            FinishOk,
        }

        #endregion

        #region Constructors

        public CopyLinkAuto(ICopyLinkChecker checker, CopyLinkAutoDriver driver)
        {
            if (checker == null)
            {
                throw new System.ArgumentNullException(nameof(checker));
            }

            if (driver == null)
            {
                throw new System.ArgumentNullException(nameof(driver));
            }

            this.checker = checker;
            this.driver = driver;

            sm = new StateManager<State, Result>(State.Start);
        }

        #endregion

        #region Fields

        private StateManager<State, Result> sm;
        private readonly ICopyLinkChecker checker;
        private readonly CopyLinkAutoDriver driver;

        #endregion

        #region IAuto<CopyLinkAuto.Result> members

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
                    // A document opened by URL is tested before anything else, so it ends the run
                    // even when no document check would fail.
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
                    // The no-document check comes before IsNewDocument, so a missing document
                    // reports ErrorNoOpenDocument rather than the new-document error.
                    if (!checker.HasAnyDocument())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNoOpenDocument);
                    }
                    else if (checker.IsNewDocument())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorNewDocHasNoLink);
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
                    // The file-protocol case is tested only after versioning is confirmed; a
                    // local-repository document ends with ErrorUnsupportedCopyLinkForFileProtocol
                    // and nothing is copied.
                    if (!checker.IsDocumentUnderSvn())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
                    }
                    else if (checker.IsLocalRepositoryDocument())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedCopyLinkForFileProtocol);
                    }
                    else
                    {
                        // An exception from the driver, such as the EmptySvnFileUriException it
                        // throws for an empty URI, leaves ExecuteStep before the state changes, so
                        // the machine stays at Execution.
                        driver.CopyLinkToClipboard();
                        sm.MoveToStateWithResult(State.FinishOk, Result.Success);
                    }
                    break;

                // This state is terminal: repeated calls keep returning false and change nothing.
                case State.FinishError:
                    return false;

                case State.FinishOk:
                    // This check enforces the invariant that FinishOk is entered only together
                    // with Success.
                    if (sm.CurrentResult != Result.Success)
                    {
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    }
                    return false;

                default:
                    throw new UnknownEnumValueException(sm.CurrentState);
            }
            // Every non-finish branch reaches this line, which tells the caller to call
            // ExecuteStep again.
            return true;
        }

        #endregion
    }
}
