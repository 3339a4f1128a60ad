/*
 * An operation context bundles what one operation needs and is disposable. It holds the operation
 * data, the document and window managers, the log controller, the cached window getter, the user
 * interaction controller, the alert setting, the event subscriber and the status watcher.
 * IOperationData carries the document content and the ribbon or task pane data, and lets the
 * document content be replaced.
 */
using System;
using System.Windows.Forms;
using Utils;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IOperationContext : IDisposable
    {
        IOperationData Data { get; }

        IDocumentManager DocumentManager { get; }
        IWindowManager WindowManager { get; }
        IShowLogController ShowLogController { get; }

        Win32CachingWindowGetter Win32CachingWindowGetter { get; }

        IUserInteractionController Uic { get; }

        bool DisplayAlerts { get; set; }

        IEventSubscriber EventSubscriber { get; }

        IStatusWatcher StatusWatcher { get; }

        string GetOperationPath();
    }

    public interface IOperationData
    {

        IDocumentContent DocumentContent { get; }
        IPrirovanTaskpaneData TaskpaneData { get; }
        IPrirovanRibbonData RibbonData { get; }

        void SetDocumentContent(IDocumentContent reopened);
    }

}
