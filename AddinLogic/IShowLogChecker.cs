/*
 * Document queries behind a show-log check.
 */
namespace Addin.Logic
{
	public interface IShowLogChecker : IChecker
	{
		bool HasAnyDocument();
		bool IsNewDocument();
		bool IsSupportedDocumentFormat();
		bool IsDocumentUnderSvn();
        bool IsDocumentOpenedByUrl();
	}
}
