/*
 * Reads and sets a document window's state and focuses a document's window.
 */
using System;
using System.Windows.Forms;

namespace Addin.Logic 
{
    public interface IWindowManager : IDisposable
    {
        /// <summary>
        /// WindowState here is the Addin.Logic class holding position, size and view, not the enum.
        /// </summary>
        WindowState GetWindowState(IWin32Window win32Window, DocumentId documentId);

        void SetWindowState(IWin32Window win32Window, WindowState state, DocumentId documentId);

        void SetFocus(DocumentId documentId);
    }
}
