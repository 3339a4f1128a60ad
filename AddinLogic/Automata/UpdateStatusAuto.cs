/*
 * Decides in a single step which SVN status-cache request fits the active document. The
 * constructor starts the state manager at Start. The first ExecuteStep runs the document checks
 * and moves straight to a finish state with both a result and a request, and each later call
 * returns false. CurrentResult and CurrentRequest expose what that step chose.
 */
using Utils.Exceptions;

namespace Addin.Logic.Automata
{
    public class UpdateStatusAuto : IAuto<UpdateStatusAuto.Result>
    {
        #region Result enum

        public enum Result
        {
            Unknown,
            Success,
            ErrorNoOpenDocument,
            ErrorNewDocNotUnderSvn,
            ErrorUnsupportedDocFormat,
            ErrorActiveDocNotUnderSvn
        }

        #endregion


        #region State enum

        private enum State
        {
            Unknown,
            Start,
            FinishError,
            FinishOk
        }

        #endregion

        private readonly StateManager<State, Result> sm;
        private readonly ILockChecker checker;
        /// <summary>
        /// Chosen at construction; it only affects the success path, where it picks the disk-status
        /// caching request over the plain one.
        /// </summary>
        private readonly bool cacheDiskStatus;

        public UpdateStatusAuto(ILockChecker checker, bool cacheDiskStatus)
        {
            this.checker = checker;
            this.sm = new StateManager<State, Result>(State.Start);
            this.cacheDiskStatus = cacheDiskStatus;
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
        /// Returns true after the transition out of Start and false once a finish state is reached.
        /// </summary>
        public bool ExecuteStep()
        {
            switch (this.sm.CurrentState)
            {
                case State.Start:
                    // Checks run in this order and the first failure wins, so a new document
                    // reports ErrorNewDocNotUnderSvn even when its format is unsupported. Example:
                    // an open, not-new, supported document under SVN with cacheDiskStatus true
                    // gives FinishOk, Success and UpdateSvnStatusCacheCacheDiskStatus, and the
                    // next call returns false.
                    if (!this.checker.HasAnyDocument())
                    {
                        this.sm.MoveToStateWithResultAndRequest(State.FinishError, Result.ErrorNoOpenDocument, CommonAutoRequest.UpdateSvnStatusCacheToNoDocument);
                    }
                    else if (this.checker.IsNewDocument())
                    {
                        // A new document and a document outside SVN lead to the same NotUnderSvn
                        // cache request but to different results.
                        this.sm.MoveToStateWithResultAndRequest(State.FinishError, Result.ErrorNewDocNotUnderSvn, CommonAutoRequest.UpdateSvnStatusCacheToNotUnderSvn);
                    }
                    else if (!this.checker.IsSupportedDocumentFormat())
                    {
                        this.sm.MoveToStateWithResultAndRequest(State.FinishError, Result.ErrorUnsupportedDocFormat, CommonAutoRequest.UpdateSvnStatusCacheToUnsupportedDocFormat);
                    }
                    else if (!this.checker.IsDocumentUnderSvn())
                    {
                        this.sm.MoveToStateWithResultAndRequest(State.FinishError, Result.ErrorActiveDocNotUnderSvn, CommonAutoRequest.UpdateSvnStatusCacheToNotUnderSvn);
                    } 
                    else if (this.cacheDiskStatus)
                    {
                        this.sm.MoveToStateWithResultAndRequest(State.FinishOk, Result.Success, CommonAutoRequest.UpdateSvnStatusCacheCacheDiskStatus);
                    }
                    else
                    {
                        this.sm.MoveToStateWithResultAndRequest(State.FinishOk, Result.Success, CommonAutoRequest.UpdateSvnStatusCache);
                    }
                    break;
                case State.FinishError:
                    return false;
                case State.FinishOk:
                    // Enforces the rule that FinishOk is only entered with Success; any other
                    // result throws DeveloperException.
                    if (this.sm.CurrentResult != Result.Success)
                    {
                        throw new DeveloperException("Invalid result at finish state: {0}", this.sm.CurrentResult);
                    }
                    return false;
                default:
                    // State.Unknown is never entered by this class, so reaching it throws.
                    throw new UnknownEnumValueException(this.sm.CurrentState);
            }
            return true;
        }
    }
}
