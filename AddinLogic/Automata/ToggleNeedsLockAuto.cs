/*
 * Toggles the SVN needs-lock setting of the active document as a step-by-step state machine.
 * Start, CheckingDocument and CheckingDocumentFormat each check part of the document and either
 * finish with an error or move on. Execution then asks the driver which request to issue, offering
 * set or clear options depending on the current needs-lock and lock status. Clearing needs-lock is
 * spread over three further steps, so each step carries exactly one request. ExecuteStep returns
 * true after every transition and false once a finish state is reached.
 */
using Utils.Exceptions;

namespace Addin.Logic.Automata {
	public class ToggleNeedsLockAuto : IAuto<ToggleNeedsLockAuto.Result> {
		#region Enums
		public enum Result {
			Unknown = 0,
			Success,
			ErrorNoOpenDocument,
			ErrorNewDocNotUnderSvn,
			ErrorUnsupportedDocFormat,
			ErrorActiveDocNotUnderSvn,
			ErrorOpenedByUrl
		};

		private enum State {
			Unknown = 0,
			Start,
			CheckingDocument,
			FinishError,
			CheckingDocumentFormat,
			Execution,
			AfterExecution,
			FinishOk,
			ExecutionWhenSvnNeedsLock,
			AfterExecutionWhenSvnNeedsLock
		}
		#endregion
		#region Fields
		private readonly StateManager<State, Result> sm;
		private readonly ILockChecker checker;
		private readonly LockAutoDriver driver;
		#endregion
		#region Constructor

		public ToggleNeedsLockAuto(ILockChecker checker, LockAutoDriver driver) {
			this.checker = checker;
			this.sm = new StateManager<State, Result>(State.Start);
			this.driver = driver;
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
					// A document opened by URL is rejected before any other check runs.
					if(checker.IsDocumentOpenedByUrl()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorOpenedByUrl);
					} else {
						sm.MoveToState(State.CheckingDocument);
					}
					break;
				case State.CheckingDocument:
					if(!checker.HasAnyDocument()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorNoOpenDocument);
					} else if(checker.IsNewDocument()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorNewDocNotUnderSvn);
					} else {
						sm.MoveToState(State.CheckingDocumentFormat);
					}
					break;
				case State.CheckingDocumentFormat:
					if(!checker.IsSupportedDocumentFormat()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorUnsupportedDocFormat);
					} else {
						sm.MoveToState(State.Execution);
					}
					break;
				case State.Execution:
					if(!checker.IsDocumentUnderSvn()) {
						sm.MoveToStateWithResult(State.FinishError, Result.ErrorActiveDocNotUnderSvn);
					} else if(!checker.IsSvnNeedsLock() && !checker.IsDocumentSvnLocked()) {
						CommonAutoRequest request;
						driver.GetSetNeedsLockRequest(
							new CommonAutoRequest[] {
								CommonAutoRequest.NoRequest,
								CommonAutoRequest.SvnSetNeedsLockAndGetLock,
								CommonAutoRequest.SvnSetNeedsLock }, out request);
						// Whatever request the driver returns, NoRequest included, is stored with
						// the move to AfterExecution.
						sm.MoveToStateWithRequest(State.AfterExecution, request);
					} else if(!checker.IsSvnNeedsLock()) {
						CommonAutoRequest request;
						driver.GetSetNeedsLockRequest(
							new CommonAutoRequest[] {
								CommonAutoRequest.NoRequest,
								CommonAutoRequest.SvnSetNeedsLock }, out request);
						sm.MoveToStateWithRequest(State.AfterExecution, request);
					} else {
						CommonAutoRequest request;
						driver.GetClearNeedsLockRequest(
							new CommonAutoRequest[] {
								CommonAutoRequest.NoRequest,
								CommonAutoRequest.SvnClearNeedsLockNoUnblock }, out request);
						// Needs-lock already set: only clearing is offered. Choosing it starts the
						// chain ExecutionWhenSvnNeedsLock, AfterExecutionWhenSvnNeedsLock,
						// AfterExecution. That chain issues DocumentUnblockSaveToTemp, then
						// SvnClearNeedsLockNoUnblock, then ReplaceDocumentWithTemp, one per step.
						if(request == CommonAutoRequest.NoRequest) {
							sm.MoveToState(State.AfterExecution);
						} else if(request == CommonAutoRequest.SvnClearNeedsLockNoUnblock) {
							sm.MoveToStateWithRequest(State.ExecutionWhenSvnNeedsLock, CommonAutoRequest.DocumentUnblockSaveToTemp);
						} else {
							throw new DeveloperException("Unsupported request.");
						}
					}
					break;
				case State.ExecutionWhenSvnNeedsLock:
					sm.MoveToStateWithRequest(State.AfterExecutionWhenSvnNeedsLock, CommonAutoRequest.SvnClearNeedsLockNoUnblock);
					break;
				case State.AfterExecutionWhenSvnNeedsLock:
					sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.ReplaceDocumentWithTemp);
					break;
				case State.AfterExecution:
					// Every path that gets this far, including one where the user picked
					// NoRequest, ends with Result.Success.
					sm.MoveToStateWithResult(State.FinishOk, Result.Success);
					break;
				case State.FinishError:
					return false;
				case State.FinishOk:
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
