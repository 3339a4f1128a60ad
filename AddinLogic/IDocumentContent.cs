/*
 * A document's key facts, read through getters: name, extension, ids, multi-editing and read-only
 * flags, new or unsaved state, legacy format and URL origin. Setters cover the id and the unsaved
 * flag, and Update takes another instance.
 */
using Utils;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IDocumentContent
    {
        void Update(IDocumentContent content);
        string GetFullName();
        string GetExtension();
        DocumentId GetDocumentId();
        void SetDocumentId(DocumentId newDocumentId);
        DocumentId GetTempDocumentId();
        bool GetAllowMultiEditing();
        bool GetIsReadOnly();
        bool GetIsNewDocument();
        bool GetHasDocumentAnyUnsavedChanges();
        bool GetIsFormat97OrEarlier();
        bool GetIsOpenedByUrl();

        void SetHasDocumentAnyUnsavedChanges(bool value);
    }
}
