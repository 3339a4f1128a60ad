using System;
using Addin.Resources;
using Core.Exceptions;

namespace Addin.Logic {
	/// <summary>
	/// Converts exception to operation message, calling IUserInteractionController
	/// to show this information to user.
	/// </summary>
	internal class CommonAutoExceptionPolicy {
		private IUserInteractionController uic;

		public CommonAutoExceptionPolicy(IUserInteractionController uic) {
			this.uic = uic;
		}

		/// <summary>
		/// Shows message to user (using IUserInteractionController.ShowError(),
		/// or IUserInteractionController.ShowWarning()) and tells if this exception
		/// should be rethrown or not.
		/// </summary>
		/// <returns>True if exception should be rethrown.</returns>
		public bool HandleException(MH.Op operation, Exception exception) {
			// Save problems are shown as a warning, not an error, since a user cancel lands here
			// too; the exception is swallowed.
			if(exception is SaveCancelledException || exception is SaveException) {
				uic.ShowWarning(MH.GetMessage(
					operation, MH.Res.CannotPerform,
					@"Document not saved. Possible reasons:\line 1. Save cancelled by user.\line 2. Error durng save."));
				return false;
			}
			else if(exception is EmptySvnFileUriException) {
				// Rethrown without showing any message, so whoever catches it decides how to
				// report a missing repository address.
				return true;
			}
			else if(exception is SubOperationFailedExceptionBase) {
				// The previous sub-operation has failed, so just show the message and skip
				// all other actions.
				uic.ShowError(MH.GetMessage(
					operation, MH.Res.CannotPerform,
					string.Format(@"Nested operation failed: '{0}'. See log for more details.",
					MH.GetOperationName(((SubOperationFailedExceptionBase)exception).Operation, false))));
				return false;
			}
			else if(exception is OperationCancelledByUserException) {
				uic.ShowWarning(MH.GetMessage(
					operation, MH.Res.CannotPerform,
					@"Operation cancelled by user."));
				return false;
			}
			else if (exception is SvnToolException) {
				SvnToolException ex = (SvnToolException)exception;
				// Unknown codes are treated as already reported and get only a generic
				// internal-error text.
				if(ex.ErrorCode == SvnToolResult.Unknown) {
					uic.ShowError(MH.GetMessage(
						operation, MH.Res.Unexpected,
						@"Internal error.", true));
				} else if(ex.ErrorCode == SvnToolResult.Unexpected) {
					uic.ShowError(AutoMH.GetMessage(operation, ex.ErrorCode, ex.InnerException));
				} else {
					// Any code other than Unknown or Unexpected is shown as a warning with an
					// automatic message.
					uic.ShowWarning(AutoMH.GetMessage(operation, ex.ErrorCode, ex.InnerException));
				}
				return false;
			}
			// Unrecognised exceptions are rethrown with no message shown.
			return true;
		}
	}
}
