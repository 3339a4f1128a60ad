/*
 * Wraps one open document. It reaches the document's application and window, closes it with a
 * DocumentSaveOptions choice, saves or saves it as a new file, merges another file into it, and
 * exposes its name, flags and window properties.
 */
using System;
using Addin.Logic.Enums;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IDocumentWrapper : IDisposable
    {
        IApplicationWrapper GetApplication();
        IWindowWrapper GetWindow();

        void Close(DocumentSaveOptions options);

        /// <summary>
        /// Save and SaveAs report their outcome as a bool.
        /// </summary>
        bool Save();

        bool IsReadOnly { get; }
        string FullName { get; }
        bool MultiUserEditing { get; }
        bool IsNewDocument { get; }
        bool HasDocumentAnyUnsavedChanges { get; }
        bool IsFormat97OrEarlier { get; }
        IWindowPropertiesWrapper WindowProperties { get; }
        void MergeFrom(string fileName);
        bool SaveAs(string newFileName, bool ui);
        void SetSaved(bool saved);
    }

}
