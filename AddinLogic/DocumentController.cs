/*
 * Releases and restores the file handle of an open document so other operations can work on the
 * file. Unblocking unsubscribes all events, records the document and window state, and closes the
 * document, optionally after saving it to a hidden temp file. RestoreHandle reopens the document,
 * reapplies the recorded state and resubscribes the events. The isUnblocked flag and
 * unlockedFileName, guarded by syncObj, make repeated unblock calls return the first result, and
 * they make RestoreHandle and Save do no work while the document is closed. SuppressRestore clears
 * the flag so the document is not reopened, and Dispose restores a still-unblocked document before
 * dropping its references.
 */
#region

using System;

using Addin.Logic;
using Utils.FileSystem;

#endregion

namespace Addin.Logic
{
    /// <summary>
    ///   Class for locking and saving the given document.
    /// </summary>
    public class DocumentController : IDocumentController, IDisposable
    {
        #region Constructors and Destructors

        public DocumentController(IDocumentManager documentManager, IWindowManager windowManager,
                                  IDocumentContent documentContent, IEventSubscriber eventSubscriber,
                                  Win32CachingWindowGetter win32CachingWindowGetter)
        {
            this.documentManager = documentManager;
            this.windowManager = windowManager;
            this.documentContent = documentContent;
            this.eventSubscriber = eventSubscriber;
            this.win32CachingWindowGetter = win32CachingWindowGetter;

            isUnblocked = false;
            unlockedFileName = null;
        }

        #endregion

        #region Fields

        /// <summary>
        /// These are snapshots taken by SaveState during unblocking and reapplied by RestoreState,
        /// so a restore uses the values from the most recent unblock.
        /// </summary>
        private DocumentState documentState;
        private IDocumentContent documentContent;
        private IDocumentManager documentManager;
        private readonly IEventSubscriber eventSubscriber;
        /// <summary>
        /// The flag is true between an unblock and a RestoreHandle or SuppressRestore call. While
        /// it is set, unblock calls return unlockedFileName without closing anything again.
        /// </summary>
        private bool isUnblocked;
        private string unlockedFileName;
        private WindowState windowState;
        private readonly object syncObj = new object();
        private readonly Win32CachingWindowGetter win32CachingWindowGetter;
        private IWindowManager windowManager;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   Gets unlockedDocumentId.
        /// </summary>
        /// <returns> Null if the operation is unsafe, otherwise unlockedDocumentId. </returns>
        public DocumentId GetDocumentId()
        {
            // documentContent is null after Dispose, so this call returns null instead of
            // throwing.
            if (documentContent == null)
            {
                return null;
            }

            return documentContent.GetDocumentId();
        }

        /// <summary>
        ///   Closes the document and returns its file name.
        /// </summary>
        /// <returns> The file name of the unblocked document. </returns>
        public string UnblockHandle()
        {
            lock (syncObj)
            {
                // A second unblock returns the first call's file name, whichever of the two
                // unblock methods made that call.
                if (isUnblocked)
                {
                    return unlockedFileName;
                }

                // The flag is set only after UnlockInternal returns; if that call throws, the flag
                // stays false and RestoreHandle returns without reopening.
                unlockedFileName = UnlockInternal();
                isUnblocked = true;

                return unlockedFileName;
            }
        }

        /// <summary>
        ///   Saves the document to a hidden temp file, closes it and returns the original file name.
        /// </summary>
        /// <returns> The file name of the unblocked document. </returns>
        public string UnblockHandleTempSaveChanges()
        {
            lock (syncObj)
            {
                if (isUnblocked)
                {
                    return unlockedFileName;
                }

                // Events are unsubscribed before the save-as and the close below, so those calls
                // run with no handlers attached.
                eventSubscriber.UnSubscribeAll();

                DocumentId currentDocumentId = documentContent.GetDocumentId();

                SaveState(currentDocumentId);

                DocumentId tempDocumentId = documentContent.GetTempDocumentId();

                // A leftover temp file is removed first, so SaveDocumentAs writes a fresh copy at
                // the temp path.
                if (System.IO.File.Exists(tempDocumentId.Value))
                {
                    System.IO.File.Delete(tempDocumentId.Value);
                }

                // The document is closed under tempDocumentId, the identifier it was just saved
                // as, while unlockedFileName keeps the original path.
                documentManager.SaveDocumentAs(currentDocumentId, tempDocumentId, false);
                documentManager.CloseDocument(tempDocumentId);
                // The pending changes are now in the temp file, so the content is marked as having
                // none.
                documentContent.SetHasDocumentAnyUnsavedChanges(false);

                FileSystemHelper.SetFileHidden(tempDocumentId.Value);

                unlockedFileName = currentDocumentId.Value;
                isUnblocked = true;

                return unlockedFileName;
            }
        }

        public void DocumentSetSaved()
        {
            documentManager.SetDocumentSaved(documentContent.GetDocumentId(), true);
            documentContent.SetHasDocumentAnyUnsavedChanges(false);
        }

        /// <summary>
        ///   Use this function to avoid restoring after blocking
        /// </summary>
        public void SuppressRestore()
        {
            lock (syncObj)
            {
                // Unlike RestoreHandle, this does not reopen the document or resubscribe events,
                // so the file stays closed.
                unlockedFileName = null;
                isUnblocked = false;
            }
        }

        public void SetDocumentId(DocumentId newDocumentId)
        {
            documentContent.SetDocumentId(newDocumentId);
        }

        public DocumentId GetTempDocumentId()
        {
            return documentContent.GetTempDocumentId();
        }

        public void RestoreHandle()
        {
            lock (syncObj)
            {
                // Without a prior unblock this returns at once, so extra restore calls change
                // nothing.
                if (!isUnblocked)
                {
                    return;
                }

                RestoreInternal();

                unlockedFileName = null;
                isUnblocked = false;
            }
        }

        #endregion

        #region Methods

        private string UnlockInternal()
        {
            eventSubscriber.UnSubscribeAll();

            DocumentId currentDocumentId = documentContent.GetDocumentId();

            SaveState(currentDocumentId);

            return UnlockByClosingDocument(currentDocumentId);
        }

        private void RestoreInternal()
        {
            DocumentId currentDocumentId = documentContent.GetDocumentId();

            // Reopening requires the document to be closed; finding it open throws
            // ApplicationException before any state is changed.
            if (documentManager.IsDocumentOpened(currentDocumentId))
            {
                throw new ApplicationException("Unexpexted open document during reopen.");
            }

            RestoreByReopeningDocument();

            RestoreState(currentDocumentId, setWindowState: true);

            eventSubscriber.SubscribeAll();
        }

        private void SaveState(DocumentId documentId)
        {
            documentState = documentManager.GetDocumentState(documentId);
            windowState = windowManager.GetWindowState(win32CachingWindowGetter.GetWin32Window(), documentId);
        }

        private void RestoreState(DocumentId documentId, bool setWindowState)
        {
            documentManager.SetDocumentState(documentState, documentId);
            if (setWindowState)
            {
                windowManager.SetWindowState(win32CachingWindowGetter.GetWin32Window(), windowState, documentId);
            }
        }

        private string UnlockByClosingDocument(DocumentId documentId)
        {
            documentManager.CloseDocument(documentId);
            return documentContent.GetFullName();
        }

        private void RestoreByReopeningDocument()
        {
            // The document is reopened by the full name held in documentContent; when
            // ReopenDocument returns null, the existing content is kept unchanged.
            IDocumentContent newDocumentContent = documentManager.ReopenDocument(documentContent.GetFullName());

            if (newDocumentContent != null)
            {
                documentContent.Update(newDocumentContent);
            }
        }

        #endregion

        public DocumentId Save()
        {
            lock (syncObj)
            {
                // While the document is closed, no save is attempted and the current identifier is
                // returned as it is.
                if (isUnblocked)
                {
                    return documentContent.GetDocumentId();
                }

                var documentId = documentContent.GetDocumentId();

                IDocumentContent newDocumentContent = documentManager.SaveDocument(documentId);
                // SaveDocument returns new content, so documentContent is updated first and the
                // identifier is read only after the update.
                documentContent.Update(newDocumentContent);

                return documentContent.GetDocumentId();
            }
        }

        public void Dispose()
        {
            // A still-unblocked document is restored first, because RestoreHandle needs the
            // managers and content that are nulled below.
            if (isUnblocked)
            {
                RestoreHandle();
            }
            documentManager = null;
            windowManager = null;
            documentContent = null;
            documentState = null;
            windowState = null;
        }
    }
}
