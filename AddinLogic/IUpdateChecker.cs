/*
 * Document queries an update check draws on: presence, modifications, conflicts, read-only status,
 * parent lock, unsaved changes, folder and format, and URL origin.
 */
namespace Addin.Logic 
{
    public interface IUpdateChecker : IChecker
    {
        bool HasAnyDocument();
        bool HasDocumentAnyModifications();
        bool IsNewDocument();
        bool IsDocumentUnderSvn();
        bool IsReadOnlyDocument();
        bool IsDocumentInConflictingState();
        bool IsSupportedDocumentFormat();
        bool IsParentDirLocked();
        bool HasDocumentAnyUnsavedChanges();
        bool IsDocumentFolderUnderSvn();
		bool IsDocumentOpenedByUrl();
    }
}
