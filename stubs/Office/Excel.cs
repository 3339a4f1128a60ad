// Stand-in for the Excel host and its interop types (Microsoft.Office.Interop.Excel): the members the
// add-in calls, over the plain host of Host.cs. A workbook has one sheet whose cells are its text
// read as comma-separated lines (a new workbook's sheet is empty); workbooks are never shared.
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWindowState { xlMaximized = -4137, xlMinimized = -4140, xlNormal = -4143 }

    public enum XlWindowView { xlNormalView = 1, xlPageBreakPreview = 2, xlPageLayoutView = 3 }

    public interface _Application
    {
        string Caption { get; set; }
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        bool DisplayAlerts { get; set; }
        CommandBars CommandBars { get; }
        LanguageSettings LanguageSettings { get; }
        XlWindowState WindowState { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        void Quit();
    }

    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);

    public interface AppEvents_Event
    {
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        event AppEvents_NewWorkbookEventHandler NewWorkbook;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        event AppEvents_WindowActivateEventHandler WindowActivate;
    }

    public interface Application : _Application, AppEvents_Event
    {
    }

    public interface Workbooks : IEnumerable
    {
        int Count { get; }
        Workbook Open(string Filename);
        Workbook Add();
    }

    public interface Workbook
    {
        Application Application { get; }
        string FullName { get; }
        string Path { get; }
        bool Saved { get; set; }
        bool ReadOnly { get; }
        bool MultiUserEditing { get; }
        Sheets Sheets { get; }
        Windows Windows { get; }
        void Save();
        void SaveAs(object Filename);
        void Close(object SaveChanges);
        void MergeWorkbook(object Filename);
    }

    public interface Windows
    {
        Window this[object Index] { get; }
    }

    public interface Window
    {
        Application Application { get; }
        XlWindowView View { get; set; }
        object Zoom { get; set; }
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
    }

    public interface _Worksheet
    {
        Range UsedRange { get; }
    }

    public interface Range : IEnumerable
    {
        Range Columns { get; }
        Range Rows { get; }
        int Count { get; }
        object Value2 { get; }
    }

    /// <summary>The Excel host: create it on the thread that runs its main window.</summary>
    public class ApplicationClass : HostApplication, Application
    {
        private readonly WorkbookCollection workbooks;

        public ApplicationClass() : base("Microsoft Excel", "Book")
        {
            workbooks = new WorkbookCollection(this);
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_NewWorkbookEventHandler NewWorkbook;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WindowActivateEventHandler WindowActivate;

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        /// <summary>Null when no workbook is open.</summary>
        public Workbook ActiveWorkbook
        {
            get { return (Workbook)Active; }
        }

        public bool DisplayAlerts
        {
            get { return Alerts; }
            set { Alerts = value; }
        }

        public XlWindowState WindowState
        {
            get
            {
                FormWindowState state = FormState;
                return state == FormWindowState.Maximized ? XlWindowState.xlMaximized
                    : state == FormWindowState.Minimized ? XlWindowState.xlMinimized : XlWindowState.xlNormal;
            }
            set
            {
                FormState = value == XlWindowState.xlMaximized ? FormWindowState.Maximized
                    : value == XlWindowState.xlMinimized ? FormWindowState.Minimized : FormWindowState.Normal;
            }
        }

        /// <summary>
        /// These values are window pixels, truncated to int when set, unlike Excel, which measures
        /// the application window in points.
        /// </summary>
        public double Left { get { return GetBound(0); } set { SetBound(0, (int)value); } }
        public double Top { get { return GetBound(1); } set { SetBound(1, (int)value); } }
        public double Width { get { return GetBound(2); } set { SetBound(2, (int)value); } }
        public double Height { get { return GetBound(3); } set { SetBound(3, (int)value); } }

        /// <summary>Unsaved workbooks are asked about, as Excel does while alerts are displayed.</summary>
        public void Quit()
        {
            Quit(PromptToSaveChanges);
        }

        internal override HostDocument CreateDocument(string path, string name, byte[] content)
        {
            return new WorkbookClass(this, path, name, content);
        }

        internal override void OnOpen(HostDocument doc)
        {
            WorkbookOpen?.Invoke((Workbook)doc);
        }

        internal override void OnNew(HostDocument doc)
        {
            NewWorkbook?.Invoke((Workbook)doc);
        }

        internal override void OnBeforeSave(HostDocument doc, bool saveAsUi, ref bool cancel)
        {
            WorkbookBeforeSave?.Invoke((Workbook)doc, saveAsUi, ref cancel);
        }

        internal override void OnBeforeClose(HostDocument doc, ref bool cancel)
        {
            WorkbookBeforeClose?.Invoke((Workbook)doc, ref cancel);
        }

        internal override void OnWindowActivate(HostDocument doc)
        {
            WindowActivate?.Invoke((Workbook)doc, ((Workbook)doc).Windows[1]);
        }
    }

    internal sealed class WorkbookCollection : Workbooks
    {
        private readonly ApplicationClass app;

        public WorkbookCollection(ApplicationClass app)
        {
            this.app = app;
        }

        public int Count
        {
            get { return app.OpenDocuments.Length; }
        }

        public Workbook Open(string Filename)
        {
            return (Workbook)app.Open(Filename);
        }

        public Workbook Add()
        {
            return (Workbook)app.Create();
        }

        public IEnumerator GetEnumerator()
        {
            return app.OpenDocuments.GetEnumerator();
        }
    }

    public class WorkbookClass : HostDocument, Workbook
    {
        private readonly BookWindow window;

        internal WorkbookClass(ApplicationClass app, string path, string name, byte[] content) : base(app, path, name, content)
        {
            window = new BookWindow(this);
        }

        public Application Application
        {
            get { return (Application)App; }
        }

        public bool MultiUserEditing
        {
            // Always false in this stub, so no workbook ever counts as shared, whereas Excel
            // reports whether the workbook is shared.
            get { return false; }
        }

        public Sheets Sheets
        {
            // Each call builds a new one-sheet collection parsed from the current content, whereas
            // Excel workbooks can hold many sheets.
            get { return new SheetCollection { new Worksheet(Content) }; }
        }

        public Windows Windows
        {
            get { return window; }
        }

        public void SaveAs(object Filename)
        {
            App.Save(this, (string)Filename);
        }

        /// <summary>True saves, false discards, left out asks.</summary>
        public void Close(object SaveChanges)
        {
            App.Close(this, SaveChanges is bool ? ((bool)SaveChanges ? HostApplication.SaveChanges : HostApplication.DoNotSaveChanges)
                : HostApplication.PromptToSaveChanges);
        }

        public void MergeWorkbook(object Filename)
        {
            throw new COMException("Only a shared workbook can be merged into.");
        }
    }

    /// <summary>The workbook's window (the main window), with the workbook's view and zoom.</summary>
    internal sealed class BookWindow : Windows, Window
    {
        private readonly WorkbookClass book;
        private object zoom = 100d;

        public BookWindow(WorkbookClass book)
        {
            this.book = book;
            View = XlWindowView.xlNormalView;
        }

        public Window this[object Index]
        {
            // Only index 1 exists here, whereas Excel can hold several windows for one workbook.
            get { return Convert.ToInt32(Index) == 1 ? this : throw new COMException("A workbook has one window here."); }
        }

        public Application Application
        {
            get { return book.Application; }
        }

        public XlWindowView View { get; set; }

        public object Zoom
        {
            get { return zoom; }
            set { zoom = Convert.ToDouble(value); }
        }
    }

    internal sealed class SheetCollection : System.Collections.Generic.List<_Worksheet>, Sheets
    {
    }

    internal sealed class Worksheet : _Worksheet
    {
        private readonly string[][] cells;

        public Worksheet(byte[] content)
        {
            cells = Encoding.UTF8.GetString(content).Split('\n').Select(line => line.TrimEnd('\r').Split(',')).ToArray();
        }

        /// <summary>From A1 to the last row and column holding a value; A1 alone when none does.</summary>
        public Range UsedRange
        {
            get
            {
                // Example: the content "a,b\n\n,c" gives 3 rows (row 3 holds "c") and 2 columns,
                // so the range is 6 cells. Empty content splits into a single empty line, so the
                // result is A1 alone. The range always starts at A1 in this stub, unlike Excel's,
                // which starts at the first used cell.
                int rows = cells.Select((row, i) => row.Any(c => c.Length > 0) ? i + 1 : 0).Max();
                int columns = cells.Max(row => row.Select((c, j) => c.Length > 0 ? j + 1 : 0).Max());
                return new CellRange(this, 0, 0, Math.Max(rows, 1), Math.Max(columns, 1), Math.Max(rows, 1) * Math.Max(columns, 1));
            }
        }

        public string Cell(int row, int column)
        {
            // Values are always strings or null in this stub, whereas Excel's Value2 gives a
            // double for numeric cells.
            return row < cells.Length && column < cells[row].Length && cells[row][column].Length > 0 ? cells[row][column] : null;
        }
    }

    internal sealed class CellRange : Range
    {
        private readonly Worksheet sheet;
        private readonly int row, column, rows, columns;

        /// <summary>count: the cells, or the columns or rows when taken as Columns or Rows.</summary>
        public CellRange(Worksheet sheet, int row, int column, int rows, int columns, int count)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
            this.rows = rows;
            this.columns = columns;
            Count = count;
        }

        public int Count { get; private set; }

        public Range Columns
        {
            // Rows and Columns change only Count, so enumerating either one still yields single
            // cells, unlike Excel, which yields whole columns or rows.
            get { return new CellRange(sheet, row, column, rows, columns, columns); }
        }

        public Range Rows
        {
            get { return new CellRange(sheet, row, column, rows, columns, rows); }
        }

        public object Value2
        {
            // A multi-cell range throws in this stub, whereas Excel returns a two-dimensional
            // array of values.
            get { return rows * columns == 1 ? sheet.Cell(row, column) : throw new NotSupportedException("Only a single cell's value is read here."); }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < columns; j++)
                    yield return new CellRange(sheet, row + i, column + j, 1, 1, 1);
        }
    }
}
