namespace Addin.Logic
{
    /// <summary>
    /// Questions the copy-link automaton asks about the active document.
    /// </summary>
    public interface ICopyLinkChecker
    {
        bool HasAnyDocument();
        bool IsDocumentOpenedByUrl();
        bool IsDocumentUnderSvn();
        bool IsLocalRepositoryDocument();
        bool IsNewDocument();
        bool IsSupportedDocumentFormat();
    }
}
