/*
 * Opens operation contexts on the host's active document, optionally gated on a licence check, and
 * forwards the host's document and window events to its own listeners. The constructor subscribes
 * to the host wrapper and builds the document and window managers. Every Open call hands those
 * shared managers, the view factory and the window getter to a new OperationContext. Dispose
 * undoes the subscriptions, disposes the managers and clears the host reference that the other
 * members read, so it is the last call.
 */
using System;
using Addin.Logic.Views;
using Addin.UI;
using Addin.UI.Ribbons;

namespace Addin.Logic
{
    /// <summary>
    /// Opens operation contexts on the active document of the host and re-raises the host's
    /// document and window events. Licensed contexts are refused without a valid licence.
    /// </summary>
    public class ApplicationController : IApplicationController
    {
        /// <summary>
        /// Not readonly, so that Dispose can clear it.
        /// </summary>
        private IApplicationWrapper application;
        private readonly IViewFactory viewFactory;
        private readonly ILicensingController licensingController;
        private readonly Win32CachingWindowGetter win32CachingWindowGetter;
        private DocumentManager documentManager;
        private WindowManager windowManager;

        /// <summary>
        /// The subscriptions made here last until Dispose removes them, and every context this
        /// controller opens shares the managers built here.
        /// </summary>
        public ApplicationController(IApplicationWrapper application, IViewFactory viewFactory,
            ILicensingController licensingController, Win32CachingWindowGetter win32CachingWindowGetter)
        {
            this.application = application;
            this.viewFactory = viewFactory;
            this.licensingController = licensingController;
            this.win32CachingWindowGetter = win32CachingWindowGetter;
            // Each manager gets the result of its own GetDocuments call, and Dispose disposes
            // both.
            documentManager = new DocumentManager(application.GetDocuments());
            windowManager = new WindowManager(application.GetDocuments(), new RibbonHelper());
            application.NewDocument += OnNewDocument;
            application.DocumentOpen += OnDocumentOpen;
            application.WindowActivate += OnWindowActivate;
            application.DocumentBeforeSave += OnDocumentBeforeSave;
            application.DocumentBeforeClose += OnDocumentBeforeClose;
        }

        public event EventHandler DocumentNew;
        public event EventHandler DocumentOpen;
        public event EventHandler WindowActivate;
        public event EventHandler DocumentBeforeSave;
        /// <summary>
        /// Listeners receive cancel by reference, and whatever they leave in it goes back to the
        /// host, which can then stop the close.
        /// </summary>
        public event CancellableEventHandler DocumentBeforeClose;

        public bool SupportUserMultiEditing
        {
            get { return application.SupportMultiEditing; }
        }

        /// <summary>
        /// Runs the licence check again on each call; nothing is cached here.
        /// </summary>
        public bool IsLicensed()
        {
            return licensingController.HandleLicensing().IsValid;
        }

        public IOperationContext OpenLicensedOperationContext(IPrirovanRibbonData addinData, OpSettings settings)
        {
            return OpenLicensedOperationContext(addinData, null, settings);
        }

        /// <summary>
        /// When the check fails, this throws OperationNotAllowedException before the active
        /// document is touched.
        /// </summary>
        public IOperationContext OpenLicensedOperationContext(IPrirovanRibbonData addinData,
            IShowLogController showLogController, OpSettings settings)
        {
            if (!IsLicensed())
            {
                throw new OperationNotAllowedException();
            }
            return Open(showLogController, addinData, null, true, settings);
        }

        /// <summary>
        /// Unlike the licensed overloads, this runs no licence check.
        /// </summary>
        public IOperationContext OpenOperationContext(IPrirovanRibbonData addinData, OpSettings settings)
        {
            return Open(null, addinData, null, true, settings);
        }

        public IOperationContext OpenOperationContext(IPrirovanTaskpaneData taskpaneData,
            IShowLogController showLogController, OpSettings settings)
        {
            return Open(showLogController, null, taskpaneData, true, settings);
        }

        /// <summary>
        /// Background contexts pass false for setting the focus on dispose and start from default
        /// OpSettings.
        /// </summary>
        public IOperationContext OpenBackgroundOperationContext(IPrirovanRibbonData addinData)
        {
            return Open(null, addinData, null, false, new OpSettings());
        }

        public IOperationContext OpenBackgroundOperationContext(IPrirovanTaskpaneData taskpaneData,
            IShowLogController showLogController)
        {
            return Open(showLogController, null, taskpaneData, false, new OpSettings());
        }

        /// <summary>
        /// The context keeps a snapshot of the active document, so its wrapper is released here.
        /// </summary>
        private IOperationContext Open(IShowLogController showLogController, IPrirovanRibbonData ribbonData,
            IPrirovanTaskpaneData taskpaneData, bool setFocusInDispose, OpSettings settings)
        {
            // ExcelApplication returns null when no workbook is active; using then disposes
            // nothing, and OperationContext receives null.
            using (IDocumentWrapper document = application.GetActiveDocument())
            {
                // The DisplayAlerts lambdas read and write the host's live setting whenever the
                // context calls them, not the value at this moment.
                return new OperationContext(win32CachingWindowGetter, showLogController, document,
                    documentManager, windowManager, viewFactory, ribbonData, taskpaneData,
                    () => application.DisplayAlerts, value => application.DisplayAlerts = value,
                    null, application, setFocusInDispose, settings);
            }
        }

        private void OnNewDocument(object sender, EventArgs e)
        {
            // Copying the delegate first stops a listener that unsubscribes between the check and
            // the call from causing a call through null.
            EventHandler handler = DocumentNew;
            if (handler != null) handler(sender, e);
        }

        private void OnDocumentOpen(object sender, EventArgs e)
        {
            EventHandler handler = DocumentOpen;
            if (handler != null) handler(sender, e);
        }

        private void OnWindowActivate(object sender, EventArgs e)
        {
            EventHandler handler = WindowActivate;
            if (handler != null) handler(sender, e);
        }

        private void OnDocumentBeforeSave(object sender, EventArgs e)
        {
            EventHandler handler = DocumentBeforeSave;
            if (handler != null) handler(sender, e);
        }

        private void OnDocumentBeforeClose(object sender, ref bool cancel)
        {
            CancellableEventHandler handler = DocumentBeforeClose;
            if (handler != null) handler(sender, ref cancel);
        }

        /// <summary>
        /// Both the ribbon and the add-in dispose this controller, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (application == null)
            {
                return;
            }
            // Removing the same handlers the constructor added stops the host from calling into a
            // disposed controller.
            application.NewDocument -= OnNewDocument;
            application.DocumentOpen -= OnDocumentOpen;
            application.WindowActivate -= OnWindowActivate;
            application.DocumentBeforeSave -= OnDocumentBeforeSave;
            application.DocumentBeforeClose -= OnDocumentBeforeClose;
            documentManager.Dispose();
            windowManager.Dispose();
            // A cleared field is what makes a repeat Dispose return early.
            application = null;
        }
    }
}
