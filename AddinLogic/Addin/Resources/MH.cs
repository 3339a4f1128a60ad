/*
 * Builds the user-facing text for add-in operations from two enums, one naming the operation and
 * one giving its outcome. GetMessage looks up a bold headline through GetOperationResultMsg. That
 * method picks one of three sentence templates, and each template inserts the display name
 * returned by GetOperationName. The headline is then joined with a caller-supplied description
 * and, optionally, a pointer to the error log. The output uses RTF-style control words (\b, \b0,
 * \line), and many of the public constant descriptions carry the same \line markup so they fit
 * into that layout.
 */
using System;
using Utils.Exceptions;

namespace Addin.Resources
{
	/// <summary>
	/// Stateless holder of lookup methods and string constants; everything is static, so no call
	/// order is needed.
	/// </summary>
	public static class MH
	{
		// Operations in progress
		public static string GetOperationName(Op operation, bool capitalize)
		{
			// Maps an operation to its lower-case display name, capitalizing the first letter on
			// request. Op.Unknown, Op.BreakLock and Op.ConfirmReleaseLockIfLocked have no case
			// here and fall to the default branch, which throws.
			switch (operation)
			{
				case Op.About:
					return CapitalizeIfNeeded(AboutMsg, capitalize);
				case Op.Cleanup:
					return CapitalizeIfNeeded(CleanupMsg, capitalize);
				case Op.Register:
					return CapitalizeIfNeeded(RegisterMsg, capitalize);
				case Op.Revert:
					return CapitalizeIfNeeded(RevertMsg, capitalize);
				case Op.ShowLog:
					return CapitalizeIfNeeded(ShowLogMsg, capitalize);
				case Op.SendFeedback:
					return CapitalizeIfNeeded(SendFeedbackMsg, capitalize);
				case Op.MergeFrom:
					return CapitalizeIfNeeded(MergeFromMsg, capitalize);
				case Op.Update:
					return CapitalizeIfNeeded(UpdateMsg, capitalize);
				case Op.UpdateDocumentFolder:
					return CapitalizeIfNeeded(UpdateDocumentFolderMsg, capitalize);
				case Op.UpdateWorkingCopy:
					return CapitalizeIfNeeded(UpdateWorkingCopyMsg, capitalize);
				case Op.ResolveConflicts:
					return CapitalizeIfNeeded(ResolveConflictsMsg, capitalize);
				case Op.CopyLink:
					return CapitalizeIfNeeded(CopyLinkMsg, capitalize);
				case Op.Commit:
					return CapitalizeIfNeeded(CommitMsg, capitalize);
				case Op.GetLock:
					return CapitalizeIfNeeded(GetLockMsg, capitalize);
				case Op.ReleaseLock:
					return CapitalizeIfNeeded(ReleaseLockMsg, capitalize);
				case Op.ToggleNeedsLock:
					return CapitalizeIfNeeded(ToggleNeedsLockMsg, capitalize);
				// These three names are inline literals rather than named constants, so they are
				// not shared with anything else in the class.
				case Op.AddinEvent:
					return CapitalizeIfNeeded("addin event handling", capitalize);
				case Op.RibbonEvent:
					return CapitalizeIfNeeded("ribbon event handling", capitalize);
				case Op.UpdateStatusSilent:
					return CapitalizeIfNeeded(UpdateStatusSilentMsg, capitalize);
				case Op.StealLock:
					return CapitalizeIfNeeded("steal lock", capitalize);
				// Any enum value without a case, including values added to Op later, throws
				// UnknownEnumValueException rather than returning a placeholder name.
				default:
					throw new UnknownEnumValueException(operation);
			}
		}

		/// <summary>
		/// Uppercases only the first character and keeps the rest as given. For example, "show log"
		/// becomes "Show log" when capitalize is true and stays "show log" when it is false.
		/// </summary>
		private static string CapitalizeIfNeeded(string str, bool capitalize)
		{
			if (!capitalize)
			{
				return str;
			}
			// Guards Substring(0,1) below, which would throw on an empty string and fail on null;
			// such input is returned unchanged.
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}
			// ToUpper() without arguments uses the current culture's casing rules for the first
			// character.
			return String.Format("{0}{1}", str.Substring(0,1).ToUpper(), str.Substring(1));
		}

		// operation result messages
		private static string GetMessageOperationSuccessful(Op operation)
		{
			// Puts the capitalized operation name in quotes at the start of the sentence; for
			// Op.Commit this yields "'Commit' operation completed successfully."
			return String.Format("'{0}' operation {1}.", GetOperationName(operation, true), CapitalizeIfNeeded(SuccessfulMsg, false));
		}

		private static string GetMessageCannotPerformOperation(Op operation)
		{
			// The template word leads the sentence, so it is capitalized and the operation name
			// stays lower case; for Op.Commit this gives "Cannot perform 'commit' operation."
			return String.Format("{0} '{1}' operation.", CapitalizeIfNeeded(CannotPerformMsg, true), GetOperationName(operation, false));
		}

		private static string GetMessageUnexpectedError(Op operation)
		{
			// Same layout as the cannot-perform template; for Op.Update this gives "Unexpected
			// error during 'update' operation."
			return String.Format("{0} '{1}' operation.", CapitalizeIfNeeded(UnexpectedMsg, true), GetOperationName(operation, false));
		}

		// default messages
		public static string GetMessage(Op operation, Res operationResult)
		{
			// Shortest overload: passes NoMsg as the description and no log hint, so the result is
			// the bold headline, then a line break, then nothing else.
			return GetMessage(operation, operationResult, NoMsg);
		}

		public static string GetMessage(Op operation, Res operationResult, string description)
		{
			return GetMessage(operation, operationResult, description, false);
		}

		/// <summary>
		/// Final overload that all the others feed into. The result is "\b &lt;headline&gt; \b0
		/// \line &lt;description&gt;", and when detailsLogged is true, two further \line breaks and
		/// the log-file hint are appended. For (Commit, CannotPerform, "Connection failed.", false)
		/// this gives "\b Cannot perform 'commit' operation. \b0 \line Connection failed.".
		/// </summary>
		public static string GetMessage(Op operation, Res operationResult, string description, bool detailsLogged)
		{
			// The first literal is a regular string, so "\\b" produces a single backslash. The log
			// suffix is a verbatim string, so its \line is already one backslash. The description
			// is inserted as-is, with no escaping.
			return String.Format("\\b {0} \\b0 \\line {1}{2}", GetOperationResultMsg(operation, operationResult), description, detailsLogged ? String.Format(@"\line \line {0}", SeeLogForDetailsMsg) : NoMsg);
		}

		private static string GetOperationResultMsg(Op operation, Res result)
		{
			// Chooses the headline template from the outcome. Res.Unknown has no case and throws,
			// so callers must pass one of the three concrete results.
			switch (result)
			{
				case Res.Unexpected:
					return GetMessageUnexpectedError(operation);
				case Res.CannotPerform:
					return GetMessageCannotPerformOperation(operation);
				case Res.Success:
					return GetMessageOperationSuccessful(operation);
				default:
					throw new UnknownEnumValueException(result);
			}

		}

		/// <summary>
		/// Operations a message can describe. Values are implicit integers starting at 0 with
		/// Unknown, so inserting or reordering members shifts every later number.
		/// </summary>
		public enum Op
		{
			Unknown,
			AddinEvent,
			RibbonEvent,
			CopyLink,
			Commit,
			Update,
			UpdateDocumentFolder,
			UpdateWorkingCopy,
			ResolveConflicts,
			Revert,
			ShowLog,
			Cleanup,
			About,
			SendFeedback,
			MergeFrom,
			Register,
			GetLock,
			ReleaseLock,
			ToggleNeedsLock,
			UpdateStatusSilent,
			/// <summary>
			/// BreakLock is declared here but GetOperationName has no case for it, so requesting
			/// its name throws.
			/// </summary>
			BreakLock,
			StealLock,
			ConfirmReleaseLockIfLocked
		}

		/// <summary>
		/// Outcome categories. Only CannotPerform, Unexpected and Success map to a headline;
		/// Unknown, the default value 0, throws in GetOperationResultMsg.
		/// </summary>
		public enum Res
		{
			Unknown,
			CannotPerform,
			Unexpected,
			Success
		}

		// operation name
		private const string AboutMsg = "about";
		/// <summary>
		/// Display names are stored in lower case; GetOperationName adds the capital letter when a
		/// caller asks for it.
		/// </summary>
		private const string RegisterMsg = "register";
		private const string SendFeedbackMsg = "provide feedback";
		private const string MergeFromMsg = "merge from";
		private const string UpdateMsg = "update";
		private const string UpdateDocumentFolderMsg = "update document folder";
		private const string UpdateWorkingCopyMsg = "update working copy";
		private const string ResolveConflictsMsg = "resolve conflicts";
		private const string RevertMsg = "revert";
		private const string ShowLogMsg = "show log";
		private const string CleanupMsg = "cleanup";
		private const string CopyLinkMsg = "copy link";
		private const string CommitMsg = "commit";
		private const string GetLockMsg = "get lock";
		private const string ReleaseLockMsg = "release lock";
		private const string ToggleNeedsLockMsg = "toggle needs lock";
		private const string UpdateStatusSilentMsg = "update status silent";

		// operation result
		private const string CannotPerformMsg = "cannot perform";
		/// <summary>
		/// This phrase is written to be followed directly by the quoted operation name and the word
		/// "operation".
		/// </summary>
		private const string UnexpectedMsg = "unexpected error during";
		private const string SuccessfulMsg = "completed successfully";
		
		// default messages
		public const string NoMsg = "";
		/// <summary>
		/// Public constants from here on are ready-made descriptions meant for the description
		/// argument of GetMessage; they are not used inside this class.
		/// </summary>
		public const string Error = "Error";

		public const string DocumentUnsupportedFormat = "Document format is not supported.";
		public const string DocIsNotModifiedMsg = "Document has no changes.";
		/// <summary>
		/// Verbatim string, so each \line reaches the output as a single-backslash control word and
		/// breaks the numbered reasons onto separate lines.
		/// </summary>
		public const string DocumentSaveCancelledMsg = @"Document not saved. Possible reasons:\line 1. Save cancelled by user.\line 2. Error durng save.";
		public const string NoOpenDocumentAvailableMsg = "There is no open document available.";
		public const string DocumentIsNotUnderSvnMsg = "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.";
		public const string DocumentIsNotWithinWorkingCopyFolderMsg = "This document cannot be placed under Subversion control in its current location. Please save the document into working copy folder and execute 'Commit' command. To learn how to create a working copy please visit http://vendor.example/startusing.html";
		public const string DocumentFolderIsNotUnderSvnMsg = @"Document folder is not under Subversion control. To add the folder with current document under Subversion control please execute 'Commit' command." + @"To learn how to start versioning your documents with SolbeRa please visit http://vendor.example/startusing.html";
		public const string NewDocumentIsNotUnderSvnMsg = "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.";
		public const string YouCanPasteLinkMsg = "You can paste copied link by pressing CTRL+V shortcut in any text field.";
		public const string CopyLocalFileLinkNotSupported = @"Copying of local repository links (starting from file://) is not supported.\line To enable accessing documents by links via Internet please use repository accessible through http(s) or svn protocol.";
		public const string SameDocInTheRepositoryMsg = "The same document already exists in the repository. Please rename it and try again.";
		public const string ConnectionErrorMsg = "Connection failed.";
		public const string AuthorizationErrorMsg = "Authorization failed. Please execute command again and enter your credentials.";
		public const string OperationCancelledByUserMsg = "Operation cancelled by user.";
		public const string DocumentIsInConflictMsg = "Document is in conflict state.";
		public const string UnversionedDocumentIsInTreeConflictMsg = "This document cannot not be processed. Document is in tree conflict state.";
		public const string OutOfDateUpdateRequestMsg = "Document is out of date. Please execute Update command.";
		public const string DocIsLockedBySomebodyElseMsg = "Document is locked by somebody else.";
		public const string DocumentWasNotLocked = "Document was not locked.";
		public const string DocumentIsAlreadyLockedByYou = "Document is already locked by you.";
		public const string WcLockedCleanupRequestMsg = "Working copy is locked. Please execute Cleanup command.";
		public const string InternalUnknownErrorMsg = "Internal error.";
		/// <summary>
		/// Format string with one placeholder. Because it is a regular literal, "\\line" becomes
		/// \line, so the inserted detail appears on its own line.
		/// </summary>
		public const string InternalErrorFormatMsg = "Internal error:\\line {0}";
		public const string DocNotInConflictMsg = "Document is not in conflict state.";
		public const string ThereIsNoValidLicenseToProceed = "There is no valid license available. Please obtain a new one and register it to proceed.";
		public const string CannotConnectToSvnRepository = @"Cannot connect to repository. Possible reasons are:\line 1. Document is locked by somebody else. Ask them to release the lock or execute Get Lock command and confirm stealing lock.\line 2. Document with the same name already exists in the repository. Rename the document and update folder.\line 3. Repository is not available. Check your network connection.";
		/// <summary>
		/// Needs String.Format with the failing operation's text for {0}; unlike GetMessage, it
		/// names the log in the sentence itself.
		/// </summary>
		public const string SubOperationFailedFormat = "Nested operation failed: '{0}'. See log for more details.";
		public const string LockErrorMsg = @"Locking error occurs. Possible reasons and solutions:\line 1. There's already a lock on the document.\line 2. Lock is not found.\line 3. You might not have sufficient rights.\line Depends on what you are doing try to execute either 'Get lock' or 'Release lock' command to steal or break it.";
		public const string ExportErrorFileAccessDenied = "Same file is being used by another process.";
		public const string FileNotFound = "File with specified name not found: it might have been renamed.";
		public const string NoChangesNeededToCommit = "Nothing to commit: conflict resolved with current repository version.";
		public const string ProblemRunningInternalLog = @"Problem running internal Subversion log. Possible reasons are:\line 1.Some opened document(s) must have prevented operation from successfull execution. Please try closing all open documents except current one. Do it either in current folder or in all working copy depending on operation.\line 2.Working copy corrupted. Try to execute cleanup first. If it doesn't help do a fresh checkout.";
		public const string ThereAreObstructedFilesOrFoldersInFolder = "Some document(s) exist on disk when updating. Please move file(s) shown in the progress window out of the working copy folder and perform update again.";
		public const string NoChangesWereMadeDuringUpdate = "No changes were made during update. Your working copy is up-to-date.";
		public const string SomeFilesWereChangedDuringUpdate = "Some files or folders were changed (added, deleted, renamed, replaced, restored or modified) during the update.Your working copy is up-to-date now.";
		public const string DontSupportWorkingByUrls = "Working with documents opened by URLs is not supported.";
		public const string UpdateCancelledChangesSavedToAnotherFile = "Update cancelled. Original document closed. Modifications of the original document were saved to the opened document.";
		public const string MissingLock = "Lock for this document not found.";
		/// <summary>
		/// Private, and appended only by the four-argument GetMessage when detailsLogged is true.
		/// </summary>
		private const string SeeLogForDetailsMsg = @"See error log for more details ('SolbeRa.SharedAddin.log' file in 'bin' subfolder of the installation directory).";
	}
}
