/*
 * Wraps a document window so it can be given focus.
 */
using System;
using Utils;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IWindowWrapper : IDisposable
    {
        void SetFocus();
    }

}
