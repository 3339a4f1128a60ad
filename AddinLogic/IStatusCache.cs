/*
 * Status store kept per document. TryGetValue reports through exists whether an entry was found.
 */
namespace Addin.Logic 
{
	public interface IStatusCache
	{
		DocumentStatus TryGetValue(DocumentId documentId, out bool exists);
		void Update(DocumentId docId, DocumentStatus status);
		bool UpdateWithDiskStatusCaching(DocumentId docId, bool isDocumentModifiedInMemory);

		void Remove(DocumentId docId);

		void Clear();
	}
}
