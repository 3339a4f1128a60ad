/*
 * Operations on one document: saving, changing its id, releasing and restoring its handle,
 * suppressing that restore, and marking it saved.
 */
using System;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IDocumentController : IDisposable
    {
        DocumentId GetDocumentId();
        string UnblockHandle();
        void RestoreHandle();
        DocumentId Save();

        string UnblockHandleTempSaveChanges();

        void SetDocumentId(DocumentId newDocumentId);
        DocumentId GetTempDocumentId();
        void SuppressRestore();

        void DocumentSetSaved();
    }
}
