/*
 * Yes-or-no queries about the current document that a lock check draws on: presence, format,
 * version control and lock state, read-only status, edits and URL origin.
 */
namespace Addin.Logic.Automata
{
	public interface ILockChecker : IChecker
	{
		bool HasAnyDocument();
		bool IsNewDocument();
		bool IsDocumentUnderSvn();
		bool IsSupportedDocumentFormat();
		bool IsDocumentSvnLocked();
		bool IsSvnNeedsLock();
		bool HasDocumentAnyUnsavedChanges();
		bool IsReadOnlyDocument();
		bool HasDocumentAnyModifications();
        bool IsDocumentOpenedByUrl();
	}
}
