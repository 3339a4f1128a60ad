/*
 * Runs an action within a disposable user interaction context.
 */
using System;
using System.Windows.Forms;

namespace Addin.Logic
{
    public interface IUserInteractionContext : IDisposable
    {
        bool IsDisposed { get; }
        void Execute(InvokeDelegate action);
    }
}
