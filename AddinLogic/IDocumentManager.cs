/*
 * Document operations addressed by DocumentId: reopen, save, save under a new id, close, merge a
 * file in, mark saved, and read or restore the view state. Reopen and the save methods return the
 * resulting IDocumentContent.
 */
using System;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IDocumentManager : IDisposable
    {
        IDocumentContent ReopenDocument(string path);
        IDocumentContent SaveDocument(DocumentId documentId);
        IDocumentContent SaveDocumentAs(DocumentId oldDocumentId, DocumentId newDocumentId, bool ui);
        void CloseDocument(DocumentId documentId);
        bool IsDocumentOpened(DocumentId documentId);
        bool IsAnyDocumentOpened { get; }
        /// <summary>
        /// Pairs with SetDocumentState; DocumentState.Create shows which values are captured.
        /// </summary>
        DocumentState GetDocumentState(DocumentId documentId);
        void SetDocumentState(DocumentState state, DocumentId documentId);
        void Merge(DocumentId documentId, string fileName);
        void SetDocumentSaved(DocumentId documentId, bool saved);
    }
}
