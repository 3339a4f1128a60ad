/*
 * Checks that the active document can be shown in the SVN log and, if so, issues an SvnShowLog
 * request. ExecuteStep performs one check per call, moving Start, CheckingDocument,
 * CheckingDocumentFormat, Execution, AfterExecution, FinishOk. Any failed check jumps to
 * FinishError with the matching Result. It returns true after each transition and false once a
 * finish state is reached.
 */
using Utils.Exceptions;

namespace Addin.Logic {
	public class ShowLogAuto : IAuto<ShowLogAuto.Result> {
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

			Execution,
			FinishError,
			FinishOk,
			CheckingDocument,
			CheckingDocumentFormat,
			AfterExecution,
		}
		#endregion
		#region Fields
		private readonly StateManager<State, Result> sm;
		private readonly IShowLogChecker checker;
		#endregion
		#region Constructor
		public ShowLogAuto(IShowLogChecker checker) {
			this.checker = checker;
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
		/// <summary>
		/// With no open document, the first call moves Start to CheckingDocument and returns true.
		/// The second sets ErrorNoOpenDocument in FinishError and returns true, and the third
		/// returns false.
		/// </summary>
		public bool ExecuteStep() {
			switch(sm.CurrentState) {
				case State.Start:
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
						break;
					} else {
						// The log request is attached while moving to AfterExecution, and the next
						// step turns that state into Result.Success.
						sm.MoveToStateWithRequest(State.AfterExecution, CommonAutoRequest.SvnShowLog);
					}
					break; // Execution
				case State.AfterExecution:
					sm.MoveToStateWithResult(State.FinishOk, Result.Success);
					break; // AfterExecution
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
