/*
 * Adapts the spreadsheet's COM objects to the add-in's application, document collection and
 * document wrappers. ExcelApplication passes caption, alerts and quitting through. It maps
 * workbook events onto the base class's raisers and drops the workbook each event names.
 * ExcelDocuments enumerates and reopens workbooks. ExcelDocument reads a workbook's state and
 * saves, closes or merges it. Each wrapper holds its COM object through a ComPtr, and several
 * getters build a new wrapper on each call rather than caching one.
 */
namespace Addin.UI
{
    using System;
    using Logic;
    using Logic.Enums;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;
    using Utils.Win32;

    public class ExcelApplication : ApplicationWrapper<_Application, AppEvents_Event>
    {
        /// <summary>
        /// Private, so instances come only through Create.
        /// </summary>
        private ExcelApplication(_Application application) : base(application)
        {
        }

        public static ExcelApplication Create(_Application application)
        {
            return new ExcelApplication(application);
        }

        public override string Caption
        {
            get { return application.Ptr.Caption; }
            set { application.Ptr.Caption = value; }
        }

        public override bool DisplayAlerts
        {
            get { return application.Ptr.DisplayAlerts; }
            set { application.Ptr.DisplayAlerts = value; }
        }

        /// <summary>
        /// Shared workbooks can be merged.
        /// </summary>
        public override bool SupportMultiEditing
        {
            get { return true; }
        }

        /// <summary>
        /// ActiveWorkbook is null when no workbook is open, and that null is passed on instead of a
        /// wrapper.
        /// </summary>
        public override IDocumentWrapper GetActiveDocument()
        {
            Workbook workbook = application.Ptr.ActiveWorkbook;
            return workbook == null ? null : new ExcelDocument(workbook);
        }

        /// <summary>
        /// Builds a new collection wrapper on each call.
        /// </summary>
        public override IDocumentCollectionWrapper GetDocuments()
        {
            return new ExcelDocuments(application.Ptr);
        }

        public override ComPtr<object> GetCommandBars()
        {
            return new ComPtr<object>(application.Ptr.CommandBars);
        }

        /// <summary>
        /// Quits the spreadsheet, which asks the user about unsaved workbooks.
        /// </summary>
        public override void SafeQuit()
        {
            application.Ptr.Quit();
        }

        /// <summary>
        /// A true value adds and a false value removes the same five handlers, so a true call needs
        /// a matching false call to detach them all.
        /// </summary>
        protected override void Hook(AppEvents_Event events, bool on)
        {
            if (on)
            {
                events.WorkbookOpen += WorkbookOpened;
                events.NewWorkbook += WorkbookCreated;
                events.WorkbookBeforeClose += BeforeClose;
                events.WorkbookBeforeSave += BeforeSave;
                events.WindowActivate += WindowActivated;
            }
            else
            {
                events.WorkbookOpen -= WorkbookOpened;
                events.NewWorkbook -= WorkbookCreated;
                events.WorkbookBeforeClose -= BeforeClose;
                events.WorkbookBeforeSave -= BeforeSave;
                events.WindowActivate -= WindowActivated;
            }
        }

        private void WorkbookOpened(Workbook workbook) { OnDocumentOpen(); }
        private void WorkbookCreated(Workbook workbook) { OnNewDocument(); }
        private void BeforeClose(Workbook workbook, ref bool cancel) { OnDocumentBeforeClose(ref cancel); }
        /// <summary>
        /// Only close passes cancel back; a save is reported but cannot be cancelled through this
        /// wrapper, and the Save As flag is dropped.
        /// </summary>
        private void BeforeSave(Workbook workbook, bool saveAsUi, ref bool cancel) { OnDocumentBeforeSave(); }
        private void WindowActivated(Workbook workbook, Window window) { OnWindowActivate(); }
    }

    internal class ExcelDocuments : DocumentCollectionWrapper<Workbooks, Workbook>, IDocumentCollectionWrapper
    {
        private readonly ExcelHacks excelHacks;

        public ExcelDocuments(_Application application) : base(application.Workbooks)
        {
            excelHacks = new ExcelHacks(application);
        }

        /// <summary>
        /// A new workbook nothing has been written into does not count.
        /// </summary>
        public bool IsAnyDocumentOpened
        {
            get
            {
                // Stops at the first workbook that has a folder or has content. An empty
                // collection gives false, and so does one holding only a fresh blank workbook.
                foreach (Workbook workbook in documents.Ptr)
                    if (workbook.Path.Length > 0 || !excelHacks.IsWorkbookEmpty(workbook))
                        return true;
                return false;
            }
        }

        public IDocumentWrapper Reopen(string path)
        {
            // Opens the file again through Workbooks.Open and wraps the workbook it returns.
            return new ExcelDocument(documents.Ptr.Open(path));
        }

        protected override string FullNameOf(Workbook document)
        {
            return document.FullName;
        }

        protected override IDocumentWrapper Wrap(Workbook document)
        {
            return new ExcelDocument(document);
        }
    }

    internal class ExcelDocument : DocumentWrapper<Workbook>, IDocumentWrapper
    {
        public ExcelDocument(Workbook workbook) : base(workbook)
        {
        }

        public IApplicationWrapper GetApplication()
        {
            // Builds a new application wrapper on each call.
            return ExcelApplication.Create(document.Ptr.Application);
        }

        public IWindowWrapper GetWindow()
        {
            // COM collections count from 1, so this is the workbook's first window.
            return new ExcelWindow(new ComPtr<Window>(document.Ptr.Windows[1]));
        }

        public void Close(DocumentSaveOptions options)
        {
            // Left out, the spreadsheet asks the user.
            object save = options == DocumentSaveOptions.PromptToSaveChanges ? Type.Missing : (object)(options == DocumentSaveOptions.SaveChanges);
            // Example: SaveChanges gives true, PromptToSaveChanges gives Type.Missing, and any
            // other option gives false.
            document.Ptr.Close(save);
        }

        public bool Save()
        {
            // Saved is read after saving, so false means the workbook still counts as changed.
            document.Ptr.Save();
            return document.Ptr.Saved;
        }

        public bool IsReadOnly
        {
            get { return document.Ptr.ReadOnly; }
        }

        public override string FullName
        {
            get { return document.Ptr.FullName; }
        }

        public bool MultiUserEditing
        {
            get { return document.Ptr.MultiUserEditing; }
        }

        /// <summary>
        /// Never saved: the workbook has no folder.
        /// </summary>
        public bool IsNewDocument
        {
            get { return document.Ptr.Path.Length == 0; }
        }

        public bool HasDocumentAnyUnsavedChanges
        {
            get { return !document.Ptr.Saved; }
        }

        public bool IsFormat97OrEarlier
        {
            // True for .xls or .xlt names, as the base class's HasExtension decides.
            get { return HasExtension(".xls", ".xlt"); }
        }

        public void MergeFrom(string fileName)
        {
            document.Ptr.MergeWorkbook(fileName);
        }

        public void SetSaved(bool saved)
        {
            // Sets the flag without writing the file, so the spreadsheet stops, or starts,
            // treating the workbook as changed.
            document.Ptr.Saved = saved;
        }

        protected override void SaveTo(string fileName)
        {
            document.Ptr.SaveAs(fileName);
        }

        protected override IWindowPropertiesWrapper CreateWindowProperties()
        {
            // Uses the same first window as GetWindow, together with the application's command
            // bars.
            return new ExcelDocumentWindowProperties(new ComPtr<Window>(document.Ptr.Windows[1]),
                new ComPtr<CommandBars>(document.Ptr.Application.CommandBars));
        }
    }
}
