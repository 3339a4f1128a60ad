/*
 * Document queries behind a cleanup check, including whether the parent folder is locked and
 * whether the folder is under version control.
 */
namespace Addin.Logic
{
	public interface ICleanupChecker : IChecker
	{
		bool HasAnyDocument();
		bool IsNewDocument();
		bool IsDocumentUnderSvn();
		bool IsParentDirLocked();
		bool IsSupportedDocumentFormat();
        bool IsDocumentOpenedByUrl();
        bool IsDocumentFolderUnderSvn();
    }
}
