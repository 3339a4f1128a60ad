/*
 * Decides in a single transition from Start whether stealing the document's Subversion lock may go
 * ahead, and what the caller is asked to do. Checks run in order: open document, new document,
 * supported format, then under Subversion; the first failure ends in FinishError. Only when all
 * pass is the user asked through the driver. Stealing and retrying the ordinary lock both finish
 * with Success but expose different requests through CurrentRequest, while cancelling ends with an
 * error result.
 */
using System;
using Addin.Logic.Automata;
using Utils.Exceptions;

namespace Addin.Logic
{
    public class StealLockAuto : IAuto<StealLockAuto.Result>
    {
        private readonly StateManager<State, Result> sm;
        private readonly ILockChecker checker;
        private readonly LockAutoDriver driver;

        public StealLockAuto(ILockChecker checker, LockAutoDriver driver)
        {
            sm = new StateManager<State, Result>(State.Start);
            this.checker = checker;
            this.driver = driver;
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
        /// Returns true after the one Start transition and false in either finish state, so a full
        /// run is one true followed by one false.
        /// </summary>
        public bool ExecuteStep()
        {
            switch (sm.CurrentState)
            {
                case State.Start:
                    // HasAnyDocument is tested first because the service's IsNewDocument throws
                    // when it wraps no document.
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
                    else if (!checker.IsDocumentUnderSvn())
                    {
                        sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
                    }
                    else
                    {
						// The prompt is shown only after every check passes, so the user is never
						// asked about a document that would be rejected.
						LockAutoDriver.StealLockRequestResult res = driver.GetUserConfirmationToStealLock();
						switch (res)
                        {
							case LockAutoDriver.StealLockRequestResult.StealLock:
                                sm.MoveToStateWithResultAndRequest(State.FinishOk, Result.Success, CommonAutoRequest.SvnStealLock);
                                break;
							case LockAutoDriver.StealLockRequestResult.RetryGetLock:
                                // Retrying gives a get-lock request without unblocking instead of
                                // a steal, yet it still counts as Success.
                                sm.MoveToStateWithResultAndRequest(State.FinishOk, Result.Success, CommonAutoRequest.SvnGetLockNoUnblock);
                                break;
							case LockAutoDriver.StealLockRequestResult.CancelOperation:
                                sm.MoveToStateWithResult(State.FinishError, Result.ErrorOperationCancelledByUser);
                                break;
                            // Any answer outside the three known values throws instead of leaving
                            // the machine in Start.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    break;

                case State.FinishError:
                    return false;
                
                case State.FinishOk:
                    if (sm.CurrentResult != Result.Success)
                    {
                        throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
                    }
                    return false;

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
            ErrorActiveDocNotUnderSvn,
            ErrorOperationCancelledByUser,
        }

        /// <summary>
        /// Start is the only working state; both finish states just return false on further calls,
        /// and Unknown is never entered.
        /// </summary>
        private enum State
        {
            Unknown,
            Start,
            FinishError,
            FinishOk,
        }
    }
}
