/*
 * Document queries used to check conflict resolution: conflict state, multi-editing, unsaved
 * changes, format, read-only status and URL origin.
 */
namespace Addin.Logic
{
	public interface IResolveConflictsChecker : IChecker
	{
		bool HasAnyDocument();
		bool IsReadOnlyDocument();
		bool IsSupportedDocumentFormat();
		bool IsDocumentUnderSvn();
		bool IsDocumentInConflictingState();
		bool IsNewDocument();
		bool AllowMultiEditing();
		bool HasDocumentAnyUnsavedChanges();
        bool IsDocumentOpenedByUrl();
	}
}
