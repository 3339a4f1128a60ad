/*
 * Document queries a revert check draws on: conflicts, modifications, unsaved changes, property
 * changes, format and URL origin.
 */
namespace Addin.Logic
{
	public interface IRevertChecker : IChecker
	{
		bool HasAnyDocument();
		bool IsNewDocument();
		bool IsDocumentUnderSvn();
		bool IsReadOnlyDocument();
		bool IsSupportedDocumentFormat();
		bool IsDocumentInConflictingState();
		bool HasDocumentAnyModifications();
		bool HasDocumentAnyUnsavedChanges();
		bool ArePropertiesModified();
        bool IsDocumentOpenedByUrl();
    }
}
