/*
 * Wraps the host application. It gives access to the active document, the document collection and
 * the command bars, controls alerts and quitting, and raises document and window events. As an
 * IEventSubscriber, it can attach and detach those events together.
 */
using System;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IApplicationWrapper : IEventSubscriber, IDisposable
    {
        IDocumentWrapper GetActiveDocument();
        IDocumentCollectionWrapper GetDocuments();

        ComPtr<object> GetCommandBars();
        bool SupportMultiEditing { get; }
        bool DisplayAlerts { get; set; }

        void SafeQuit();
        void ResetDocumentAndWindowEvents();

        event CancellableEventHandler DocumentBeforeClose;
        event EventHandler DocumentBeforeSave;
        event EventHandler NewDocument;
        event EventHandler DocumentOpen;
        event EventHandler WindowActivate;
    }
}
