/*
 * Wraps the collection of open documents: reopen by path, find or test by DocumentId, and get the
 * first document.
 */
using System;

namespace Addin.Logic
{
    public interface IDocumentCollectionWrapper : IDisposable
    {
        IDocumentWrapper Reopen(string path);
        IDocumentWrapper Find(DocumentId documentId);
        bool IsDocumentOpened(DocumentId documentId);
        bool IsAnyDocumentOpened { get; }
        IDocumentWrapper First();
    }
}
