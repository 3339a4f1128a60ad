/*
 * Decides what to do about the active document's lock before it closes. Each ExecuteStep call
 * advances one state. Start runs every document check in a single step and then either finishes
 * with an error, finishes with success, or moves to LockedProcessing. In LockedProcessing the
 * driver asks the user, and the answer picks the result and possibly a release-lock request. The
 * StateManager holds state, result and request together, and the three properties only read them.
 * ExecuteStep returns true after every transition and false once a finish state is reached, so a
 * caller loops until it gets false and then reads CurrentResult.
 */
using System;
using Utils.Exceptions;

namespace Addin.Logic.Automata {
	public class ConfirmReleaseLockCommitIfLockedChangedAuto : IAuto<ConfirmReleaseLockCommitIfLockedChangedAuto.Result> {
		#region Enums
		public enum Result {
			Unknown = 0,
			Success,
			ErrorNoOpenDocument,
			ErrorNewDocNotUnderSvn,
			ErrorUnsupportedDocFormat,
			ErrorActiveDocNotUnderSvn,
			ErrorActiveDocNotLockedNotModified,
			ErrorCancelClosing
		};

		private enum State {
			Unknown = 0,
			Start,
			FinishError,
			FinishOk,
			LockedProcessing,
		}
		#endregion
		#region Fields
		private readonly StateManager<State, Result> sm;
		private ILockChecker checker;
		private readonly ConfirmModifiedLockedAutoDriver driver;
		#endregion
		#region Constructor
		public ConfirmReleaseLockCommitIfLockedChangedAuto(ILockChecker checker, ConfirmModifiedLockedAutoDriver driver) {
			this.checker = checker;
			this.driver = driver;

			sm = new StateManager<State, Result>(State.Start);
		}
		#endregion
		#region Properties
		public Result CurrentResult {
			get { return sm.CurrentResult; }
		}

		public bool IsSuccessResult {
			get { return sm.CurrentResult == Result.Success; }
		}

		public CommonAutoRequest CurrentRequest {
			get { return sm.CurrentRequest; }
		}
		#endregion
		#region Execution
		public bool ExecuteStep() {
			switch(sm.CurrentState) {
				case State.Start:
					if(!checker.HasAnyDocument()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorNoOpenDocument);
					} else if(checker.IsNewDocument()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorNewDocNotUnderSvn);
					} else if(!checker.IsSupportedDocumentFormat()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
					} else if(!checker.IsDocumentUnderSvn()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
					} else {
						// Either check returning true is enough to treat the document as modified.
						bool docModified = checker.HasDocumentAnyModifications() || checker.HasDocumentAnyUnsavedChanges();
						bool docLocked = checker.IsDocumentSvnLocked();
						// Of the four modified/locked combinations, neither set is an error, and a
						// locked document, modified or not, goes to the user question. A modified
						// but unlocked document succeeds at once with no request.
						if(!docLocked && !docModified) {
							sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotLockedNotModified);
						} else if(docModified && docLocked) {
							// Modified, locked document.
							sm.MoveToState(State.LockedProcessing);
						} else if(docModified && docLocked == false) {
							// Modified, not locked document.
							sm.MoveToStateWithResult(State.FinishOk, Result.Success);
						} else if(!docModified && docLocked) {
							sm.MoveToState(State.LockedProcessing);
						} else {
							throw new DeveloperException("Unexpected case.");
						}
					}
					break;
				case State.LockedProcessing:
					// Only this state talks to the user. ReleaseLock finishes with an
					// SvnReleaseLockNoUnblock request attached to the success result, DoNothing
					// finishes with success alone, and Cancel reports ErrorCancelClosing.
					switch(driver.GetLockedConfirmation()) {
						case ConfirmModifiedLockedAutoDriver.LockedRequestResult.ReleaseLock:
							sm.MoveToStateWithResultAndRequest(State.FinishOk, Result.Success, CommonAutoRequest.SvnReleaseLockNoUnblock);
							break;
						case ConfirmModifiedLockedAutoDriver.LockedRequestResult.DoNothing:
							sm.MoveToStateWithResult(State.FinishOk, Result.Success);
							break;
						case ConfirmModifiedLockedAutoDriver.LockedRequestResult.Cancel:
							sm.MoveToStateWithResult(State.FinishError, Result.ErrorCancelClosing);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					break;
				case State.FinishError:
					return false;
				case State.FinishOk:
					// Guards the rule that FinishOk is entered only together with Result.Success.
					if(sm.CurrentResult != Result.Success) {
						throw new DeveloperException("Invalid result at finish state: {0}", sm.CurrentResult);
					}
					return false;
				default:
					throw new UnknownEnumValueException(sm.CurrentState);
			}
			return true;
		}
		#endregion
	}
}
