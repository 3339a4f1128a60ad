using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Addin.Logic;
using Utils.Win32;

namespace Addin.UI
{
    /// <summary>
    /// The host application; its document and window events are raised again with this wrapper as
    /// sender while subscribed. A wrapper is made for every window lookup, so Dispose drops only
    /// this wrapper's reference and its own event hookups: the host and other wrappers go on.
    /// </summary>
    public abstract class ApplicationWrapper<TApplication, TEvents> : IApplicationWrapper, IWin32Application
        where TApplication : class
        where TEvents : class
    {
        protected readonly ComPtr<TApplication, TEvents> application;

        protected ApplicationWrapper(TApplication application)
        {
            this.application = new ComPtr<TApplication, TEvents>(application, events => Hook(events, true), events => Hook(events, false));
        }

        public event CancellableEventHandler DocumentBeforeClose;
        public event EventHandler DocumentBeforeSave;
        public event EventHandler NewDocument;
        public event EventHandler DocumentOpen;
        public event EventHandler WindowActivate;

        public abstract string Caption { get; set; }
        public abstract bool DisplayAlerts { get; set; }
        public abstract bool SupportMultiEditing { get; }
        public abstract IDocumentWrapper GetActiveDocument();
        public abstract IDocumentCollectionWrapper GetDocuments();
        public abstract ComPtr<object> GetCommandBars();
        public abstract void SafeQuit();

        /// <summary>
        /// Adds (on) or removes this wrapper's handlers of the host's events.
        /// </summary>
        protected abstract void Hook(TEvents events, bool on);

        public void SubscribeAll()
        {
            application.Subscribe();
        }

        public void UnSubscribeAll()
        {
            application.UnSubscribe();
        }

        public void ResetDocumentAndWindowEvents()
        {
            // Subscribe removes this wrapper's handlers before adding them again.
            application.Subscribe();
        }

        public void Dispose()
        {
            application.Dispose();
        }

        protected void OnDocumentBeforeClose(ref bool cancel)
        {
            CancellableEventHandler handler = DocumentBeforeClose;
            if (handler != null) handler(this, ref cancel);
        }

        protected void OnDocumentBeforeSave() { Raise(DocumentBeforeSave); }
        protected void OnNewDocument() { Raise(NewDocument); }
        protected void OnDocumentOpen() { Raise(DocumentOpen); }
        protected void OnWindowActivate() { Raise(WindowActivate); }

        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The host's open documents, found by full name.
    /// </summary>
    public abstract class DocumentCollectionWrapper<TCollection, TDocument>
        where TCollection : class, IEnumerable
        where TDocument : class
    {
        protected readonly ComPtr<TCollection> documents;

        protected DocumentCollectionWrapper(TCollection documents)
        {
            this.documents = new ComPtr<TCollection>(documents);
        }

        protected abstract string FullNameOf(TDocument document);
        protected abstract IDocumentWrapper Wrap(TDocument document);

        /// <summary>
        /// Null when no open document has that name.
        /// </summary>
        public IDocumentWrapper Find(DocumentId documentId)
        {
            foreach (TDocument document in documents.Ptr)
                if (new DocumentId(FullNameOf(document)).Equals(documentId))
                    return Wrap(document);
            return null;
        }

        public bool IsDocumentOpened(DocumentId documentId)
        {
            using (IDocumentWrapper document = Find(documentId))
                return document != null;
        }

        public IDocumentWrapper First()
        {
            foreach (TDocument document in documents.Ptr)
                return Wrap(document);
            return null;
        }

        public void Dispose()
        {
            documents.Dispose();
        }
    }

    /// <summary>
    /// One host document; the window properties it hands out live until it is disposed.
    /// </summary>
    public abstract class DocumentWrapper<TDocument> where TDocument : class
    {
        protected readonly ComPtr<TDocument> document;
        private IWindowPropertiesWrapper windowProperties;

        protected DocumentWrapper(TDocument document)
        {
            this.document = new ComPtr<TDocument>(document);
        }

        public abstract string FullName { get; }
        protected abstract void SaveTo(string fileName);
        protected abstract IWindowPropertiesWrapper CreateWindowProperties();

        public IWindowPropertiesWrapper WindowProperties
        {
            get { return windowProperties ?? (windowProperties = CreateWindowProperties()); }
        }

        /// <summary>
        /// With ui the user confirms or changes the name in a save dialog first. False when the user
        /// cancels or the host did not save under the name.
        /// </summary>
        public bool SaveAs(string newFileName, bool ui)
        {
            if (ui)
            {
                using (var dialog = new SaveFileDialog { InitialDirectory = Path.GetDirectoryName(newFileName), FileName = Path.GetFileName(newFileName) })
                {
                    if (dialog.ShowDialog() != DialogResult.OK) return false;
                    newFileName = dialog.FileName;
                }
            }
            SaveTo(newFileName);
            return string.Equals(FullName, Path.GetFullPath(newFileName), StringComparison.OrdinalIgnoreCase);
        }

        protected bool HasExtension(params string[] extensions)
        {
            return extensions.Contains(Path.GetExtension(FullName), StringComparer.OrdinalIgnoreCase);
        }

        public void Dispose()
        {
            if (windowProperties != null)
            {
                windowProperties.Dispose();
                windowProperties = null;
            }
            document.Dispose();
        }
    }
}
