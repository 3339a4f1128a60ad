/*
 * Saves and restores a document window's layout and selected ribbon tab, and brings a document's
 * window to the front. Each public call looks up the document by id in the collection given to the
 * constructor, and disposes the document wrapper when done. Restoring sets the view type first,
 * then the restore bounds and state, then position and size, and last the ribbon tab through the
 * application's command bars. Dispose releases the collection.
 */
using System;
using System.Windows.Forms;
using Addin.Logic.Enums;
using Addin.UI.Ribbons;
using Microsoft.Office.Core;
using Utils;
using Utils.Logging;
using Utils.Win32;

namespace Addin.Logic
{
    public class WindowManager : IWindowManager, IDisposable
    {

        #region Interface Vars

        /// <summary>
        /// This collection is owned here. Dispose disposes it and sets it to null, after which any
        /// of the window methods throws a NullReferenceException.
        /// </summary>
        private IDocumentCollectionWrapper documents;
        private RibbonHelper ribbonHelper;

        #endregion

        #region Constructor

        public WindowManager(IDocumentCollectionWrapper documents, RibbonHelper ribbonHelper)
        {
            this.documents = documents;
            this.ribbonHelper = ribbonHelper;
        }

        #endregion

        #region Interface methods

        /// <summary>
        /// Gets the state of the window.
        /// </summary>
        /// <param name="win32Window">The parent.</param>
        /// <param name="documentId">The document id.</param>
        /// <returns></returns>
        public WindowState GetWindowState(IWin32Window win32Window, DocumentId documentId)
        {
            using (IDocumentWrapper document = documents.Find(documentId))
            {
                // The state is built while the document wrapper is still open, because the wrapper
                // is disposed on leaving the block.
                return WindowState.Create(win32Window, document.WindowProperties);
            }
        }

        /// <summary>
        /// Sets the state of the window.
        /// </summary>
        /// <param name="win32Window">The parent.</param>
        /// <param name="state">The state.</param>
        /// <param name="documentId">The document id.</param>
        public void SetWindowState(IWin32Window win32Window, WindowState state, DocumentId documentId)
        {
            using (IDocumentWrapper document = documents.Find(documentId))
            {
                IWindowPropertiesWrapper windowProperties = document.WindowProperties;

                windowProperties.ActiveWindowViewType = state.ViewType;

                windowProperties.SetWindowRestoreBounds(win32Window, state.RestoreBounds, state.State);

                // This check runs after SetWindowRestoreBounds has been given state.State. As a
                // result, the saved left, top, width and height are applied only when the window
                // is Normal.
                if (windowProperties.ActiveWindowState == Enums.WindowState.Normal)
                {
                    windowProperties.ActiveWindowLeft = state.Left;
                    windowProperties.ActiveWindowTop = state.Top;
                    windowProperties.ActiveWindowWidth = state.Width;
                    windowProperties.ActiveWindowHeight = state.Height;
                }

                using (IApplicationWrapper application = document.GetApplication())
                {
                    using (ComPtr<object> objectWrapper = application.GetCommandBars())
                    {
                        // The command bars come back as a plain object inside a ComPtr, which
                        // releases it when disposed. The cast and the tab selection must therefore
                        // stay inside this block.
                        CommandBars commandBars = (CommandBars)objectWrapper.Ptr;
                        ribbonHelper.SetSelectedTabIndex(commandBars, state.SelectedRibbonTabIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the focus to the specified window.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        public void SetFocus(DocumentId documentId)
        {
            using (IDocumentWrapper document = documents.Find(documentId))
            {
                // A using over a null reference skips Dispose, so a document that can't be found
                // only logs a debug message and returns without focusing anything.
                if (document == null)
                {
                     Logger.WriteDebug(Utils.Logging.LogSource.UI, "Check why document couldn't been found.");
                    return;
                }

                using (IWindowWrapper window = document.GetWindow())
                {
                    if (window == null)
                    {
                        Logger.WriteDebug(Utils.Logging.LogSource.UI, "Check why document couldn't been found.");
                        return;
                    }

                    window.SetFocus();
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Setting the field to null afterwards makes a second Dispose a no-op. The ribbon
            // helper is not disposed here.
            if (documents != null)
            {
                documents.Dispose();
            }

            documents = null;
        }

        #endregion
    }
}
