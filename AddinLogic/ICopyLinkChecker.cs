namespace Addin.Logic
{
    /// <summary>
    /// Questions the copy-link automaton asks about the active document: pre-checks run before
    /// copying a document link.
    /// </summary>
    public interface ICopyLinkChecker : IChecker
    {
        bool IsNewDocument();
        bool IsDocumentUnderSvn();
        bool HasAnyDocument();
        bool IsSupportedDocumentFormat();
        bool IsLocalRepositoryDocument();
        bool IsDocumentOpenedByUrl();
    }
}
