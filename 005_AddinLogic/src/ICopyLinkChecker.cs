namespace Addin.Logic
{
    /// <summary>
    /// Pre-checks run before copying a document link.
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
