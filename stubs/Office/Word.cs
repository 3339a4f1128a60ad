// Stand-in for the Word host and its interop types (Microsoft.Office.Interop.Word): the members the
// add-in calls, over the plain host of Host.cs. A document's window keeps its view, zoom and
// selection; the host lays out no pages, so the selection's page is the one it was last sent to.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }

    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsAll = -1 }

    public enum WdWindowState { wdWindowStateNormal = 0, wdWindowStateMaximize = 1, wdWindowStateMinimize = 2 }

    public enum WdViewType { wdNormalView = 1, wdOutlineView = 2, wdPrintView = 3, wdPrintPreview = 4, wdMasterView = 5, wdWebView = 6, wdReadingView = 7 }

    public enum WdInformation { wdActiveEndAdjustedPageNumber = 1 }

    public enum WdGoToItem { wdGoToPage = 1 }

    public interface _Application
    {
        string Caption { get; set; }
        Documents Documents { get; }
        Document ActiveDocument { get; }
        WdAlertLevel DisplayAlerts { get; set; }
        CommandBars CommandBars { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_NewDocumentEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);

    public interface ApplicationEvents4_Event
    {
        event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
    }

    public interface Application : _Application, ApplicationEvents4_Event
    {
    }

    public interface Documents : IEnumerable
    {
        int Count { get; }
        Document Open(ref object FileName);
        Document Add();
    }

    public interface Document
    {
        Application Application { get; }
        string FullName { get; }
        string Path { get; }
        bool Saved { get; set; }
        bool ReadOnly { get; }
        Window ActiveWindow { get; }
        void Save();
        void SaveAs(ref object FileName);
        void Close(ref object SaveChanges);
        void Merge(string FileName);
    }

    public interface Window
    {
        Selection Selection { get; }
        View View { get; }
        WdWindowState WindowState { get; set; }
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        void SetFocus();
    }

    public interface View
    {
        WdViewType Type { get; set; }
        Zoom Zoom { get; }
    }

    public interface Zoom
    {
        int Percentage { get; set; }
    }

    public interface Selection
    {
        int Start { get; set; }
        int End { get; set; }
        object get_Information(WdInformation Type);
        void GoTo(ref object What, ref object Which, ref object Count, ref object Name);
    }

    /// <summary>The Word host: create it on the thread that runs its main window.</summary>
    public class ApplicationClass : HostApplication, Application
    {
        private readonly DocumentCollection documents;

        public ApplicationClass() : base("Microsoft Word", "Document")
        {
            documents = new DocumentCollection(this);
        }

        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;

        public Documents Documents
        {
            get { return documents; }
        }

        public Document ActiveDocument
        {
            get { return (Document)Active ?? throw new COMException("This command is not available because no document is open."); }
        }

        public WdAlertLevel DisplayAlerts
        {
            get { return Alerts ? WdAlertLevel.wdAlertsAll : WdAlertLevel.wdAlertsNone; }
            set { Alerts = value != WdAlertLevel.wdAlertsNone; }
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Quit(Mode(SaveChanges));
        }

        /// <summary>A WdSaveOptions value, prompting when it is left out.</summary>
        internal static int Mode(object saveChanges)
        {
            return saveChanges is WdSaveOptions ? (int)(WdSaveOptions)saveChanges : PromptToSaveChanges;
        }

        internal override HostDocument CreateDocument(string path, string name, byte[] content)
        {
            return new DocumentClass(this, path, name, content);
        }

        internal override void OnOpen(HostDocument doc)
        {
            DocumentOpen?.Invoke((Document)doc);
        }

        internal override void OnNew(HostDocument doc)
        {
            NewDocument?.Invoke((Document)doc);
        }

        internal override void OnBeforeSave(HostDocument doc, bool saveAsUi, ref bool cancel)
        {
            DocumentBeforeSave?.Invoke((Document)doc, ref saveAsUi, ref cancel);
        }

        internal override void OnBeforeClose(HostDocument doc, ref bool cancel)
        {
            DocumentBeforeClose?.Invoke((Document)doc, ref cancel);
        }

        internal override void OnWindowActivate(HostDocument doc)
        {
            WindowActivate?.Invoke((Document)doc, ((Document)doc).ActiveWindow);
        }
    }

    internal sealed class DocumentCollection : Documents
    {
        private readonly ApplicationClass app;

        public DocumentCollection(ApplicationClass app)
        {
            this.app = app;
        }

        public int Count
        {
            get { return app.OpenDocuments.Length; }
        }

        public Document Open(ref object FileName)
        {
            return (Document)app.Open((string)FileName);
        }

        public Document Add()
        {
            return (Document)app.Create();
        }

        public IEnumerator GetEnumerator()
        {
            return app.OpenDocuments.GetEnumerator();
        }
    }

    public class DocumentClass : HostDocument, Document
    {
        private readonly DocumentWindow window;

        internal DocumentClass(ApplicationClass app, string path, string name, byte[] content) : base(app, path, name, content)
        {
            window = new DocumentWindow(this);
        }

        public Application Application
        {
            get { return (Application)App; }
        }

        public Window ActiveWindow
        {
            get { return window; }
        }

        public void SaveAs(ref object FileName)
        {
            App.Save(this, (string)FileName);
        }

        public void Close(ref object SaveChanges)
        {
            App.Close(this, ApplicationClass.Mode(SaveChanges));
        }

        public void Merge(string FileName)
        {
            throw new COMException("This host cannot merge documents.");
        }
    }

    /// <summary>A document's window (the main window), with the document's view, zoom and selection.</summary>
    internal sealed class DocumentWindow : Window, View, Zoom, Selection
    {
        private readonly DocumentClass doc;
        private int page = 1;

        public DocumentWindow(DocumentClass doc)
        {
            this.doc = doc;
            Type = WdViewType.wdPrintView;
            Percentage = 100;
        }

        public Selection Selection { get { return this; } }
        public View View { get { return this; } }
        public Zoom Zoom { get { return this; } }
        public WdViewType Type { get; set; }
        public int Percentage { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public int Left { get { return doc.App.GetBound(0); } set { doc.App.SetBound(0, value); } }
        public int Top { get { return doc.App.GetBound(1); } set { doc.App.SetBound(1, value); } }
        public int Width { get { return doc.App.GetBound(2); } set { doc.App.SetBound(2, value); } }
        public int Height { get { return doc.App.GetBound(3); } set { doc.App.SetBound(3, value); } }

        public WdWindowState WindowState
        {
            get
            {
                FormWindowState state = doc.App.FormState;
                return state == FormWindowState.Maximized ? WdWindowState.wdWindowStateMaximize
                    : state == FormWindowState.Minimized ? WdWindowState.wdWindowStateMinimize : WdWindowState.wdWindowStateNormal;
            }
            set
            {
                doc.App.FormState = value == WdWindowState.wdWindowStateMaximize ? FormWindowState.Maximized
                    : value == WdWindowState.wdWindowStateMinimize ? FormWindowState.Minimized : FormWindowState.Normal;
            }
        }

        public void SetFocus()
        {
            doc.App.Activate(doc);
            doc.App.Ui(doc.App.MainWindow.Activate);
        }

        public object get_Information(WdInformation Type)
        {
            return Type == WdInformation.wdActiveEndAdjustedPageNumber ? (object)page : throw new COMException("Unknown information type " + Type + ".");
        }

        public void GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            if (!(What is WdGoToItem) || (WdGoToItem)What != WdGoToItem.wdGoToPage)
                throw new COMException("Only pages can be gone to.");
            page = Convert.ToInt32(Name is Missing ? Count : Name);
        }
    }
}
