/*
 * Asks the user, through IUserInteractionController.ShowRichQuestion, how to handle a document
 * that is about to close, and maps the pressed button to an enum the automata can switch on. Each
 * of the four methods builds its message from RTF control words (\cf1 colour, \b and \b0 bold,
 * \line breaks) and passes two button captions, where & marks the access key. In every method
 * Button1 maps to the recommended action, Button2 to the alternative and Cancel to Cancel. Any
 * other RichQuestionResult throws ArgumentOutOfRangeException.
 */
using System;

namespace Addin.Logic {
	public class ConfirmModifiedLockedAutoDriver {
		/// <summary>
		/// The methods map buttons to values by name, so reordering members of these enums does not
		/// change which button returns which value.
		/// </summary>
		public enum ModifiedRequestResult {
			DoNothing,
			Cancel,
			Commit
		}
		public enum LockedRequestResult {
			DoNothing,
			Cancel,
			ReleaseLock
		}
		public enum ModifiedLockedRequestResult {
			DoNothing,
			Cancel,
			CommitReleaseLock
		}
		public enum ModifiedReadOnlyRequestResult {
			SaveWithDifferentName,
			Cancel,
			Revert
		}

		private readonly IUserInteractionController uic;

		public ConfirmModifiedLockedAutoDriver(IUserInteractionController uic) {
			this.uic = uic;
		}

		/// <summary>
		/// ConfirmReleaseLockCommitIfLockedChangedAuto calls this in LockedProcessing: Button1
		/// ("Release Lock and Close") becomes ReleaseLock and Button2 ("Close") becomes DoNothing.
		/// </summary>
		public LockedRequestResult GetLockedConfirmation() {
			RichQuestionResult questResult = uic.ShowRichQuestion(
				"Document is about to close",
				@"{\cf1" + "Your document has been locked by you."
					+ @"}\line\line " + "It is "
					+ @"\b recommended to Release Lock \b0" + " before close." + @"\line "
					+ "Close the document without releasing the lock if you are going to reopen and change it soon.",
				"&Release Lock and Close",
				"C&lose");
			switch(questResult) {
				case RichQuestionResult.Button1Pressed:
					return LockedRequestResult.ReleaseLock;
				case RichQuestionResult.Button2Pressed:
					return LockedRequestResult.DoNothing;
				case RichQuestionResult.CancelPressed:
					return LockedRequestResult.Cancel;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Same pattern for a modified document: Button1 becomes Commit and Button2 closes without
		/// committing.
		/// </summary>
		public ModifiedRequestResult GetModifiedConfirmation() {
			RichQuestionResult questResult = uic.ShowRichQuestion(
				"Document is about to close",
				@"{\cf1" + "Your document has been modified by you."
					+ @"}\line\line " + "It is "
					+ @"\b recommended to commit changes \b0" + " before close." + @"\line "
					+ "If you beleive modifications were accidental, cancel document closing and execute "
					+ @"\b Revert \b0" + " command.",
				"Co&mmit and Close", "C&lose");
			switch(questResult) {
				case RichQuestionResult.Button1Pressed:
					return ModifiedRequestResult.Commit;
				case RichQuestionResult.Button2Pressed:
					return ModifiedRequestResult.DoNothing;
				case RichQuestionResult.CancelPressed:
					return ModifiedRequestResult.Cancel;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Button1 folds commit and lock release into one CommitReleaseLock value.
		/// </summary>
		public ModifiedLockedRequestResult GetModifiedLockedConfirmation() {
			RichQuestionResult questResult = uic.ShowRichQuestion(
				"Document is about to close",
				@"{\cf1" + "Your document has been locked (by you) and has modifications."
					+ @"}\line\line " + "It is "
					+ @"\b recommended to commit changes and release lock \b0" + " before close." + @"\line "
					+ "If you beleive modifications were accidental, cancel document closing and execute "
					+ @"\b Revert \b0" + " command.",
				"Co&mmit, Release Lock and Close", "C&lose");
			switch(questResult) {
				case RichQuestionResult.Button1Pressed:
					return ModifiedLockedRequestResult.CommitReleaseLock;
				case RichQuestionResult.Button2Pressed:
					return ModifiedLockedRequestResult.DoNothing;
				case RichQuestionResult.CancelPressed:
					return ModifiedLockedRequestResult.Cancel;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Here the second button also performs an action: Button1 reverts and Button2 saves under
		/// a different name. The mapping therefore runs in a different order from the enum's
		/// declaration.
		/// </summary>
		public ModifiedReadOnlyRequestResult GetModifiedReadOnlyConfirmation() {
			RichQuestionResult questResult = uic.ShowRichQuestion(
				"Document is about to close",
				@"{\cf1 " + "Your document has been modified (by you) but is opened as read-only."
					+ @"}\line\line " + "It is "
					+ @"\b recommended to revert changes \b0" + " and close." + @"\line "
					+ "If you beleive modifications were not accidental you can save changes under different name.",
				"&Revert Changes and Close", "&Save Changes and Close");
			switch(questResult) {
				case RichQuestionResult.Button1Pressed:
					return ModifiedReadOnlyRequestResult.Revert;
				case RichQuestionResult.Button2Pressed:
					return ModifiedReadOnlyRequestResult.SaveWithDifferentName;
				case RichQuestionResult.CancelPressed:
					return ModifiedReadOnlyRequestResult.Cancel;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
