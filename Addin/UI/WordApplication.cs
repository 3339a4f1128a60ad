/*
 * Adapts Word's automation objects to the add-in's wrapper interfaces. WordApplication connects
 * Word's application events to the base class through Hook. It hands out a fresh WordDocument or
 * WordDocuments wrapper on each call. WordDocumentWindowProperties reads and sets the active
 * window's view, state, zoom, geometry, restore placement and selected ribbon tab. Each wrapper
 * holds its COM objects in ComPtr instances and releases them in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.Enums;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Utils.Win32;
using WindowState = Addin.Logic.Enums.WindowState;

namespace Addin.UI
{
    public class WordApplication : ApplicationWrapper<_Application, ApplicationEvents4_Event>
    {
        private WordApplication(_Application application) : base(application)
        {
        }

        /// <summary>
        /// The constructor is private, so every wrapper comes from here;
        /// WordDocument.GetApplication calls it each time and gets a new wrapper.
        /// </summary>
        public static WordApplication Create(_Application application)
        {
            return new WordApplication(application);
        }

        public override string Caption
        {
            get { return application.Ptr.Caption; }
            set { application.Ptr.Caption = value; }
        }

        public override bool DisplayAlerts
        {
            // Any alert level other than none reads as true, so writing back true after reading a
            // partial level sets all alerts.
            get { return application.Ptr.DisplayAlerts != WdAlertLevel.wdAlertsNone; }
            set { application.Ptr.DisplayAlerts = value ? WdAlertLevel.wdAlertsAll : WdAlertLevel.wdAlertsNone; }
        }

        /// <summary>
        /// Word documents have no shared editing mode to merge through.
        /// </summary>
        public override bool SupportMultiEditing
        {
            get { return false; }
        }

        /// <summary>
        /// Null when no document is open (Word's ActiveDocument throws then).
        /// </summary>
        public override IDocumentWrapper GetActiveDocument()
        {
            // Each call wraps the document anew, and the caller owns and disposes the returned
            // wrapper.
            return application.Ptr.Documents.Count == 0 ? null : new WordDocument(application.Ptr.ActiveDocument);
        }

        public override IDocumentCollectionWrapper GetDocuments()
        {
            return new WordDocuments(application.Ptr.Documents);
        }

        public override ComPtr<object> GetCommandBars()
        {
            return new ComPtr<object>(application.Ptr.CommandBars);
        }

        /// <summary>
        /// Quits Word, letting the user save unsaved documents.
        /// </summary>
        public override void SafeQuit()
        {
            object save = WdSaveOptions.wdPromptToSaveChanges;
            object missing = Type.Missing;
            // The two missing arguments leave Word's own defaults for the file format and routing.
            application.Ptr.Quit(ref save, ref missing, ref missing);
        }

        protected override void Hook(ApplicationEvents4_Event events, bool on)
        {
            // The two branches must list the same five handlers, or unhooking would leave handlers
            // attached to Word.
            if (on)
            {
                events.DocumentOpen += DocumentOpened;
                events.NewDocument += DocumentCreated;
                events.DocumentBeforeClose += BeforeClose;
                events.DocumentBeforeSave += BeforeSave;
                events.WindowActivate += WindowActivated;
            }
            else
            {
                events.DocumentOpen -= DocumentOpened;
                events.NewDocument -= DocumentCreated;
                events.DocumentBeforeClose -= BeforeClose;
                events.DocumentBeforeSave -= BeforeSave;
                events.WindowActivate -= WindowActivated;
            }
        }

        private void DocumentOpened(Document document) { OnDocumentOpen(); }
        private void DocumentCreated(Document document) { OnNewDocument(); }
        /// <summary>
        /// Cancel is passed by reference, so a DocumentBeforeClose subscriber can keep Word from
        /// closing the document.
        /// </summary>
        private void BeforeClose(Document document, ref bool cancel) { OnDocumentBeforeClose(ref cancel); }
        /// <summary>
        /// Word's save-as-dialog and cancel flags are not passed on, so a DocumentBeforeSave
        /// subscriber cannot stop the save.
        /// </summary>
        private void BeforeSave(Document document, ref bool saveAsUi, ref bool cancel) { OnDocumentBeforeSave(); }
        private void WindowActivated(Document document, Window window) { OnWindowActivate(); }
    }

    internal class WordDocuments : DocumentCollectionWrapper<Documents, Document>, IDocumentCollectionWrapper
    {
        public WordDocuments(Documents documents) : base(documents)
        {
        }

        public bool IsAnyDocumentOpened
        {
            get { return documents.Ptr.Count > 0; }
        }

        public IDocumentWrapper Reopen(string path)
        {
            object fileName = path;
            // Only the file name is given to Open, so Word uses its defaults for every other
            // option, and the caller owns the new wrapper.
            return new WordDocument(documents.Ptr.Open(ref fileName));
        }

        protected override string FullNameOf(Document document)
        {
            // The base class builds a DocumentId from this name in Find, which compares names
            // without regard to case.
            return document.FullName;
        }

        protected override IDocumentWrapper Wrap(Document document)
        {
            return new WordDocument(document);
        }
    }

    internal class WordDocument : DocumentWrapper<Document>, IDocumentWrapper
    {
        public WordDocument(Document document) : base(document)
        {
        }

        public IApplicationWrapper GetApplication()
        {
            return WordApplication.Create(document.Ptr.Application);
        }

        public IWindowWrapper GetWindow()
        {
            return new WordWindow(new ComPtr<Window>(document.Ptr.ActiveWindow));
        }

        public void Close(DocumentSaveOptions options)
        {
            // Any option other than the two named ones closes without saving.
            object save = options == DocumentSaveOptions.SaveChanges ? WdSaveOptions.wdSaveChanges
                : options == DocumentSaveOptions.PromptToSaveChanges ? WdSaveOptions.wdPromptToSaveChanges
                : WdSaveOptions.wdDoNotSaveChanges;
            document.Ptr.Close(ref save);
        }

        public bool Save()
        {
            document.Ptr.Save();
            // Reports whether Word considers the document saved after the call, not whether Save
            // itself raised an error.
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
            get { return false; }
        }

        /// <summary>
        /// Never saved: Word gives no folder.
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
            // The extension is matched without regard to case, so Report.DOC counts as well.
            get { return HasExtension(".doc", ".dot"); }
        }

        public void MergeFrom(string fileName)
        {
            document.Ptr.Merge(fileName);
        }

        public void SetSaved(bool saved)
        {
            // Setting true makes Word treat the document as unchanged, so closing it no longer
            // asks about changes.
            document.Ptr.Saved = saved;
        }

        protected override void SaveTo(string fileName)
        {
            object name = fileName;
            // The base SaveAs calls this and then checks that FullName equals the full form of the
            // requested name.
            document.Ptr.SaveAs(ref name);
        }

        protected override IWindowPropertiesWrapper CreateWindowProperties()
        {
            // The base class creates this on first access to WindowProperties and keeps it until
            // the document wrapper is disposed.
            return new WordDocumentWindowProperties(new ComPtr<Window>(document.Ptr.ActiveWindow),
                new ComPtr<CommandBars>(document.Ptr.Application.CommandBars));
        }
    }

    internal class WordDocumentWindowProperties : IWindowPropertiesWrapper
    {
        private ComPtr<Window> window;
        private ComPtr<CommandBars> commandBars;

        public WordDocumentWindowProperties(ComPtr<Window> window, ComPtr<CommandBars> commandBars)
        {
            this.window = window;
            this.commandBars = commandBars;
        }

        /// <summary>
        /// This table and viewTypes are matched by position, so both must keep the same length and
        /// order.
        /// </summary>
        private static readonly WdViewType[] wordViewTypes =
        {
            WdViewType.wdMasterView, WdViewType.wdNormalView, WdViewType.wdOutlineView, WdViewType.wdPrintPreview,
            WdViewType.wdPrintView, WdViewType.wdReadingView, WdViewType.wdWebView
        };

        private static readonly WindowViewType[] viewTypes =
        {
            WindowViewType.MasterView, WindowViewType.NormalView, WindowViewType.OutlineView, WindowViewType.PrintPreview,
            WindowViewType.PrintView, WindowViewType.ReadingView, WindowViewType.WebView
        };

        public WindowViewType ActiveWindowViewType
        {
            // For example wdPrintView sits at index 4 and maps to PrintView; a Word view type
            // missing from the table gives index -1, and the lookup throws.
            get { return viewTypes[Array.IndexOf(wordViewTypes, window.Ptr.View.Type)]; }
            set { window.Ptr.View.Type = wordViewTypes[Array.IndexOf(viewTypes, value)]; }
        }

        public WindowState ActiveWindowState
        {
            get
            {
                // Any Word state other than these three throws instead of being mapped.
                switch (window.Ptr.WindowState)
                {
                    case WdWindowState.wdWindowStateNormal: return WindowState.Normal;
                    case WdWindowState.wdWindowStateMaximize: return WindowState.Maximized;
                    case WdWindowState.wdWindowStateMinimize: return WindowState.Minimized;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public ISelectionWrapper GetSelection()
        {
            return new WordSelection(new ComPtr<Selection>(window.Ptr.Selection));
        }

        public int? Zoom
        {
            // The getter always returns a value, but the setter calls Value, so assigning null
            // throws.
            get { return window.Ptr.View.Zoom.Percentage; }
            set { window.Ptr.View.Zoom.Percentage = value.Value; }
        }

        public int ActiveWindowTop
        {
            get { return window.Ptr.Top; }
            set { window.Ptr.Top = value; }
        }

        public int ActiveWindowLeft
        {
            get { return window.Ptr.Left; }
            set { window.Ptr.Left = value; }
        }

        public int ActiveWindowWidth
        {
            get { return window.Ptr.Width; }
            set { window.Ptr.Width = value; }
        }

        public int ActiveWindowHeight
        {
            get { return window.Ptr.Height; }
            set { window.Ptr.Height = value; }
        }

        public Rectangle GetWindowRestoreBounds(IWin32Window win32Window)
        {
            WindowPlacement windowPlacement;
            // NormalPosition is the rectangle the window takes when restored, even while it is
            // maximized or minimized.
            NativeMethods.GetWindowPlacement(win32Window.Handle, out windowPlacement);
            return windowPlacement.NormalPosition;
        }

        public void SetWindowRestoreBounds(IWin32Window win32Window, Rectangle rectangle)
        {
            // The placement is applied with the ShowNoActivate command, so restoring the bounds
            // leaves the window unactivated.
            SetWindowPlacement(win32Window, rectangle, ShowWindowCommand.ShowNoActivate);
        }

        /// <summary>
        /// As for spreadsheets, a minimized window comes back minimized.
        /// </summary>
        public void SetWindowRestoreBounds(IWin32Window win32Window, Rectangle rectangle, WindowState state)
        {
            // Normal and Minimized map directly, and every other state restores maximized.
            SetWindowPlacement(win32Window, rectangle, state == WindowState.Normal ? ShowWindowCommand.Normal
                : state == WindowState.Minimized ? ShowWindowCommand.Minimized : ShowWindowCommand.Maximized);
        }

        private static void SetWindowPlacement(IWin32Window win32Window, Rectangle rectangle, ShowWindowCommand command)
        {
            // Every field other than the rectangle and the show command keeps the value from
            // WindowPlacement.Default.
            WindowPlacement windowPlacement = WindowPlacement.Default;
            windowPlacement.NormalPosition = rectangle;
            windowPlacement.ShowCmd = command;
            NativeMethods.SetWindowPlacement(win32Window.Handle, ref windowPlacement);
        }

        public void SetSelectedRibbonTabIndex(int value)
        {
            new Ribbons.RibbonHelper().SetSelectedTabIndex(commandBars.Ptr, value);
        }

        public int GetSelectedRibbonTabIndex()
        {
            // When the helper reports no selected tab, index 0 is returned.
            return new Ribbons.RibbonHelper().GetSelectedTabIndex(commandBars.Ptr) ?? 0;
        }

        public void Dispose()
        {
            // Both COM references are released, the window first.
            window.Dispose();
            commandBars.Dispose();
        }
    }
}
