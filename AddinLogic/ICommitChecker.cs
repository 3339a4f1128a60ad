/*
 * Document queries a commit check draws on: presence, edits, read-only state, content and tree
 * conflicts, folder and format, MIME type, a scheduled add and property changes.
 */
namespace Addin.Logic
{
	public interface ICommitChecker : IChecker
	{
		bool HasAnyDocument();
		bool HasDocumentAnyModifications();
		bool IsReadOnlyDocument();
		bool IsDocumentUnderSvn();
		bool IsDocumentInConflictingState();
		bool IsDocumentInTreeConflictState();
		bool IsDocumentFolderUnderSvn();
		bool IsSupportedDocumentFormat();
		bool IsCorrectMimeType();
		bool IsDocumentScheduledToAddUnderSvn();
		bool IsNewDocument();
		bool ArePropertiesModified();
		bool IsDocumentOpenedByUrl();
	}
}
