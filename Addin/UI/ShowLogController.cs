/*
 * Keeps one Show Log task pane per host window, keyed by the window handle from the caching window
 * getter. On first use for the current window, GetView creates a pane through Factory, initialises
 * its content control with a new interaction controller, the application and this controller, and
 * makes it visible. When a document is about to close, the pane registered for the current window
 * is deleted and the close handler is unsubscribed. Factory must be set before GetView first
 * creates a pane.
 */
using System;
using System.Collections.Generic;
using Addin.Logic;
using Addin.Logic.Views;
using Addin.UI.Controls;
using Microsoft.Office.Core;
using Utils.Logging;
using Utils.Win32;

namespace Addin.UI
{
    public class ShowLogController : IShowLogController
    {
        private readonly IViewFactory viewFactory;
        private readonly IApplicationWrapper application;
        private readonly IApplicationController applicationController;
		private Win32CachingWindowGetter win32CachingWindowGetter;
        private ITaskPaneFactory factory;
        /// <summary>
        /// Keys are window handles as int; a handle missing from the map means no pane exists yet
        /// for that window.
        /// </summary>
        private Dictionary<int, CustomTaskPane> showLogTaskpanes = new Dictionary<int, CustomTaskPane>();

        public ShowLogController(IViewFactory viewFactory,
            IApplicationWrapper application,
            IApplicationController applicationController,
			Win32CachingWindowGetter win32CachingWindowGetter)
        {
            this.viewFactory = viewFactory;
            this.application = application;
            this.applicationController = applicationController;
			this.win32CachingWindowGetter = win32CachingWindowGetter;
        }

        public ITaskPaneFactory Factory
        {
            get { return factory; }
            set { factory = value; }
        }

        /// <summary>
        /// One pane per host window: created through the factory on first use, its control given
        /// the controllers, and shown.
        /// </summary>
        public IShowLogView GetView()
        {
            int handle = win32CachingWindowGetter.GetWin32Window().Handle.ToInt32();
            CustomTaskPane taskPane;
            if (!showLogTaskpanes.TryGetValue(handle, out taskPane))
            {
                taskPane = (CustomTaskPane)factory.CreateTaskPane("SolbeRa.Taskpane.ShowLog", "Show Log", true);
                ((IPrirovanTaskpane)taskPane.ContentControl).Init(
                    new UserInteractionController(viewFactory, win32CachingWindowGetter), application, applicationController, this);
                showLogTaskpanes.Add(handle, taskPane);
                // Each pane created adds one more subscription, and each removal in
                // RemoveObsoleteTaskpanes takes one away.
                application.DocumentBeforeClose += OnAppDocumentBeforeClose;
            }
            // The pane is shown again on every call, even if the user closed it.
            taskPane.Visible = true;
            return (IShowLogView)taskPane.ContentControl;
        }

        private void OnAppDocumentBeforeClose(object sender, ref bool cancel)
        {
            IApplicationWrapper wrapper = (IApplicationWrapper) sender;
            // Errors are logged and not rethrown, and cancel is never set here, so the close goes
            // ahead.
            try
            {
                RemoveObsoleteTaskpanes(wrapper);
            }
            catch (Exception ex)
            {
                Logger.WriteException(LogSource.General, ex);
            }
        }

        private void RemoveObsoleteTaskpanes(IApplicationWrapper wrapper)
        {
            // With no panes left, the handler simply detaches itself.
            if (showLogTaskpanes.Count == 0)
            {
                wrapper.DocumentBeforeClose -= OnAppDocumentBeforeClose;
                return;
            }
            int handle = FindTaskpane(wrapper);
            if (handle != -1)
            {
                wrapper.DocumentBeforeClose -= OnAppDocumentBeforeClose;
                CustomTaskPane taskPane = showLogTaskpanes[handle];
                showLogTaskpanes.Remove(handle);
                taskPane.Delete();
            }
        }

        private int FindTaskpane(IApplicationWrapper wrapper)
        {
			// The lookup uses the current window from the caching getter, not the wrapper passed
			// in; -1 means there is no pane for that handle.
			int wrapperInstanceHandle = win32CachingWindowGetter.GetWin32Window().Handle.ToInt32();
            foreach (KeyValuePair<int, CustomTaskPane> keyValuePair in showLogTaskpanes)
            {
                int instanceHandle = keyValuePair.Key;
                if (instanceHandle.Equals(wrapperInstanceHandle))
                {
                    return instanceHandle;
                }
            }
            return -1;
        }
    }
}
