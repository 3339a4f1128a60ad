/*
 * Bundles what one add-in operation needs: the managers, log controller, window getter, and alert
 * and event hooks passed in, plus a user interaction controller, document content and operation
 * data that it builds itself. The constructor switches screen updating off when a delegate for it
 * is given, and Dispose switches it back on, so screen updating stays off from construction until
 * Dispose. Dispose can also give focus back to the document's window. Operation code reads the
 * collaborators through the properties and asks GetOperationPath for the root path chosen in the
 * settings.
 */
using System;
using Addin.Logic.Views;

namespace Addin.Logic
{
    public sealed class OperationContext : IOperationContext, IDisposable
    {
        readonly IShowLogController showLogController;
        IDocumentManager documentManager;
        IWindowManager windowManager;
        IUserInteractionController uic;
        IDocumentContent documentContent;
        IOperationData data;
        Win32CachingWindowGetter win32AppHelper;
        readonly Utils.Func<bool> displayAlertsF;
        readonly Action<bool> displayAlertsA;
        readonly Action<bool> screenUpdatingA;
        readonly IEventSubscriber eventSubscriber;
        readonly bool setFocusInDispose;
        readonly OpSettings settings;
        readonly Utils.Action subscribeEventsA;
        readonly Utils.Action unsubscribeEventsA;
        IStatusWatcher statusWatcher;


        public OperationContext(
            Win32CachingWindowGetter win32CachingWindowGetter,
            IShowLogController showLogController,
            IDocumentWrapper document,
            IDocumentManager documentManager,
            IWindowManager windowManager,
            IViewFactory viewFactory,
            IPrirovanRibbonData ribbonData,
            IPrirovanTaskpaneData taskpaneData,
            Utils.Func<bool> displayAlertsF,
            Action<bool> displayAlertsA,
            Action<bool> screenUpdatingA,
            IEventSubscriber eventSubscriber,
            bool setFocusInDispose,
            OpSettings settings)
        {
            this.win32AppHelper = win32CachingWindowGetter;
            this.showLogController = showLogController;
            this.documentManager = documentManager;
            this.windowManager = windowManager;
            this.uic = new UI.UserInteractionController(viewFactory, win32AppHelper);
            this.documentContent = DocumentContent.Create(document);
            // The struct is boxed once into the IOperationData field, so every caller of Data gets
            // that same instance and sees changes made through it.
            this.data = new OperationData(documentContent, ribbonData, taskpaneData);
            this.displayAlertsF = displayAlertsF;
            this.displayAlertsA = displayAlertsA;
            this.screenUpdatingA = screenUpdatingA;
            this.eventSubscriber = eventSubscriber;
            this.setFocusInDispose = setFocusInDispose;
            this.settings = settings;
            statusWatcher = new StatusWatcher();
            // A null delegate means screen updating is left alone, both here and in Dispose.
            if (screenUpdatingA != null)
                screenUpdatingA(false);
        }

        public void Dispose()
        {
            if (screenUpdatingA != null)
            {
                screenUpdatingA(true);
            }
            // Focus goes to the window manager by document id. It is skipped when focus was not
            // requested or when the operation data holds no document content.
            if (setFocusInDispose && data.DocumentContent != null)
            {
                windowManager.SetFocus(data.DocumentContent.GetDocumentId());
            }
        }

        public IOperationData Data
        {
            get { return data; }
        }

        public string GetOperationPath()
        {
            // None, Autodetect and WorkingCopy give null, and so do Document and DocumentFolder
            // when no document content is present. DocumentFolder passes the full name to
            // GetParentDir. Any other value, such as an integer cast to OpRoot, throws.
            switch (settings.OperationRoot)
            {
                case OpRoot.None:
                case OpRoot.Autodetect:
                    return null;
                case OpRoot.Document:
                    return data.DocumentContent != null ? data.DocumentContent.GetFullName() : null;
                case OpRoot.DocumentFolder:
                    return data.DocumentContent != null ? Utils.FileSystem.FileSystemHelper.GetParentDir(data.DocumentContent.GetFullName()) : null;
                case OpRoot.WorkingCopy:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public IDocumentManager DocumentManager
        {
            get { return documentManager; }
        }

        public IWindowManager WindowManager
        {
            get { return windowManager; }
        }

        public IShowLogController ShowLogController
        {
            get { return showLogController; }
        }

        public Win32CachingWindowGetter Win32CachingWindowGetter
        {
            get { return win32AppHelper; }
        }

        public IUserInteractionController Uic
        {
            get { return uic; }
        }

        /// <summary>
        /// Both accessors call the injected delegates each time, so the value reflects the host's
        /// current setting rather than a cached one.
        /// </summary>
        public bool DisplayAlerts
        {
            get { return displayAlertsF(); }
            set { displayAlertsA(value); }
        }

        public IEventSubscriber EventSubscriber
        {
            get { return eventSubscriber; }
        }

        public IStatusWatcher StatusWatcher
        {
            get { return statusWatcher; }
        }
    }
}
