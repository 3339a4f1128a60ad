// Stand-in for the Office host applications (Word, Excel) behind the interop stand-in types: one
// WinForms main window whose Text is the application's Caption, listing the open documents above
// the active one's content as plain text, which the user can edit (typing leaves it unsaved).
// Documents are real files, read when opened and written back when saved; opening, creating,
// saving and closing a document and activating the window raise the application's events. Calls
// from other threads are carried out on the window's thread, as COM does for Office.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
    public abstract class HostApplication
    {
        /// <summary>Close modes, the values of Word's WdSaveOptions.</summary>
        internal const int SaveChanges = -1, DoNotSaveChanges = 0, PromptToSaveChanges = -2;

        private readonly List<HostDocument> documents = new List<HostDocument>();
        private readonly ListBox list = new ListBox { Dock = DockStyle.Top, Height = 80, IntegralHeight = false };
        private readonly TextBox editor = new TextBox { Name = "document", Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both };
        private HostDocument shown;
        private readonly string newName;
        private int created;
        private string caption;
        internal bool Alerts = true;
        internal HostDocument Active;

        internal HostApplication(string caption, string newName)
        {
            this.newName = newName;
            MainWindow = new Form { Width = 1000, Height = 700 };
            MainWindow.Controls.Add(editor);
            MainWindow.Controls.Add(list);
            Caption = caption;
            CommandBars = new HostCommandBars();
            CTPFactory = new TaskPaneFactory(this);
            LanguageSettings = new HostLanguageSettings();
            MainWindow.Activated += (s, e) => { if (Active != null) OnWindowActivate(Active); };
            MainWindow.FormClosing += (s, e) => e.Cancel = !CloseAll(PromptToSaveChanges);
            list.SelectedIndexChanged += (s, e) =>
            {
                var doc = list.SelectedItem as HostDocument;
                if (doc == null || doc == Active) return;
                Activate(doc);
                OnWindowActivate(doc);
            };
            editor.TextChanged += (s, e) =>
            {
                if (shown == null || editor.Text == shown.Text) return;
                shown.Content = Encoding.UTF8.GetBytes(editor.Text);
                shown.Saved = false;
            };
        }

        /// <summary>The host's main window.</summary>
        public Form MainWindow { get; private set; }

        /// <summary>The factory the host hands to the add-in's CTPFactoryAvailable.</summary>
        public ICTPFactory CTPFactory { get; private set; }

        public CommandBars CommandBars { get; private set; }

        public LanguageSettings LanguageSettings { get; private set; }

        public string Caption
        {
            get { return caption; }
            set { caption = value; Ui(() => MainWindow.Text = value); }
        }

        internal HostDocument[] OpenDocuments
        {
            get { lock (documents) return documents.ToArray(); }
        }

        internal abstract HostDocument CreateDocument(string path, string name, byte[] content);
        internal abstract void OnOpen(HostDocument doc);
        internal abstract void OnNew(HostDocument doc);
        internal abstract void OnBeforeSave(HostDocument doc, bool saveAsUi, ref bool cancel);
        internal abstract void OnBeforeClose(HostDocument doc, ref bool cancel);
        internal abstract void OnWindowActivate(HostDocument doc);

        /// <summary>Opens the file, or activates it when it is open already.</summary>
        internal HostDocument Open(string fileName)
        {
            string path = Path.GetFullPath(fileName);
            HostDocument doc = OpenDocuments.FirstOrDefault(d => string.Equals(d.FilePath, path, StringComparison.OrdinalIgnoreCase));
            if (doc != null)
            {
                Activate(doc);
                return doc;
            }
            if (!File.Exists(path))
                throw new COMException("The file " + path + " could not be found.");
            doc = CreateDocument(path, null, File.ReadAllBytes(path));
            Add(doc);
            OnOpen(doc);
            return doc;
        }

        internal HostDocument Create()
        {
            HostDocument doc = CreateDocument(null, newName + ++created, new byte[0]);
            Add(doc);
            OnNew(doc);
            return doc;
        }

        private void Add(HostDocument doc)
        {
            lock (documents) documents.Add(doc);
            Activate(doc);
        }

        internal void Activate(HostDocument doc)
        {
            Active = doc;
            Ui(() =>
            {
                list.BeginUpdate();
                list.Items.Clear();
                list.Items.AddRange(OpenDocuments);
                list.SelectedItem = doc;
                list.EndUpdate();
                if (doc == shown) return;
                shown = doc;
                editor.Text = doc == null ? "" : doc.Text;
                editor.Enabled = doc != null;
            });
        }

        /// <summary>
        /// Writes the document to fileName (null: its own file; a new document asks for a name).
        /// False when an event handler or the user cancelled.
        /// </summary>
        internal bool Save(HostDocument doc, string fileName)
        {
            bool cancel = false;
            OnBeforeSave(doc, fileName == null && doc.FilePath == null, ref cancel);
            if (cancel) return false;
            string path = fileName ?? doc.FilePath ?? AskFileName(doc.Name);
            if (path == null) return false;
            path = Path.GetFullPath(path);
            if (fileName == null ? doc.ReadOnly : File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0)
                throw new COMException(Path.GetFileName(path) + " is read-only.");
            File.WriteAllBytes(path, doc.Content);
            doc.SetPath(path);
            doc.Saved = true;
            Activate(Active);
            return true;
        }

        /// <summary>False when an event handler or the user kept the document open.</summary>
        internal bool Close(HostDocument doc, int mode)
        {
            bool cancel = false;
            OnBeforeClose(doc, ref cancel);
            if (cancel) return false;
            if (mode == PromptToSaveChanges && !doc.Saved && Alerts)
            {
                DialogResult answer = Call(() => MessageBox.Show(MainWindow, "Do you want to save the changes to " + doc.Name + "?",
                    caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));
                if (answer == DialogResult.Cancel) return false;
                mode = answer == DialogResult.Yes ? SaveChanges : DoNotSaveChanges;
            }
            if (mode == SaveChanges && !doc.Saved && !Save(doc, null)) return false;
            lock (documents) documents.Remove(doc);
            Activate(OpenDocuments.LastOrDefault());
            return true;
        }

        internal bool CloseAll(int mode)
        {
            return OpenDocuments.All(doc => Close(doc, mode));
        }

        /// <summary>The window closes once the current call returns, as Office quits after an add-in's callback.</summary>
        internal void Quit(int mode)
        {
            if (!CloseAll(mode)) return;
            if (MainWindow.IsHandleCreated) MainWindow.BeginInvoke((Action)MainWindow.Close);
            else MainWindow.Close();
        }

        private string AskFileName(string name)
        {
            return Call(() =>
            {
                using (var dialog = new SaveFileDialog { FileName = name })
                    return dialog.ShowDialog(MainWindow) == DialogResult.OK ? dialog.FileName : null;
            });
        }

        /// <summary>Left, top, width, height of the main window (index 0-3).</summary>
        internal int GetBound(int index)
        {
            Rectangle b = Call(() => MainWindow.Bounds);
            return new[] { b.X, b.Y, b.Width, b.Height }[index];
        }

        internal void SetBound(int index, int value)
        {
            Ui(() =>
            {
                Rectangle b = MainWindow.Bounds;
                MainWindow.Bounds = new Rectangle(index == 0 ? value : b.X, index == 1 ? value : b.Y,
                    index == 2 ? value : b.Width, index == 3 ? value : b.Height);
            });
        }

        internal FormWindowState FormState
        {
            get { return Call(() => MainWindow.WindowState); }
            set { Ui(() => MainWindow.WindowState = value); }
        }

        internal void Ui(Action action)
        {
            if (MainWindow.InvokeRequired) MainWindow.Invoke(action);
            else action();
        }

        internal T Call<T>(Func<T> func)
        {
            T result = default(T);
            Ui(() => result = func());
            return result;
        }
    }

    /// <summary>An open document: the file's bytes, kept until saved or closed.</summary>
    public abstract class HostDocument
    {
        internal readonly HostApplication App;
        internal byte[] Content;
        private readonly string newName;

        internal HostDocument(HostApplication app, string path, string newName, byte[] content)
        {
            App = app;
            this.newName = newName;
            Content = content;
            Saved = true;
            if (path != null) SetPath(path);
        }

        internal string FilePath { get; private set; }

        public string FullName
        {
            get { return FilePath ?? newName; }
        }

        /// <summary>The folder; empty for a document never saved.</summary>
        public string Path
        {
            get { return FilePath == null ? "" : System.IO.Path.GetDirectoryName(FilePath); }
        }

        public string Name
        {
            get { return FilePath == null ? newName : System.IO.Path.GetFileName(FilePath); }
        }

        public bool Saved { get; set; }

        /// <summary>The content as the host's editor shows it.</summary>
        internal string Text
        {
            get { return Encoding.UTF8.GetString(Content); }
        }

        /// <summary>Taken from the file's read-only attribute when opened or saved.</summary>
        public bool ReadOnly { get; private set; }

        public void Save()
        {
            App.Save(this, null);
        }

        internal void SetPath(string path)
        {
            FilePath = path;
            ReadOnly = (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
        }

        public override string ToString()
        {
            return FullName;
        }
    }

    internal sealed class HostLanguageSettings : LanguageSettings
    {
        /// <summary>The host's user interface language is the UI culture it runs under.</summary>
        public int get_LanguageID(MsoAppLanguageID Id)
        {
            return CultureInfo.CurrentUICulture.LCID;
        }
    }

    internal sealed class HostCommandBars : CommandBars
    {
        private readonly CommandBar ribbon = new RibbonBar();

        public CommandBar this[object Index]
        {
            get { return "Ribbon".Equals(Index) ? ribbon : throw new ArgumentException("There is no command bar " + Index + "."); }
        }
    }

    /// <summary>The ribbon's command bar as accessibility sees it: a toolbar with no children.</summary>
    internal sealed class RibbonBar : CommandBar
    {
        private const int RoleSystemToolbar = 0x16;

        public int accChildCount { get { return 0; } }
        public object get_accRole(object varChild) { return RoleSystemToolbar; }
        public string get_accName(object varChild) { return "Ribbon"; }
        public object get_accState(object varChild) { return 0; }

        /// <summary>Null: the bar has no children and the host reports no siblings.</summary>
        public object accNavigate(int navDir, object varStart) { return null; }

        public void accDoDefaultAction(object varChild)
        {
            throw new COMException("The ribbon bar has no default action.");
        }
    }

    /// <summary>Creates the control registered under a ProgId and docks it in the main window.</summary>
    internal sealed class TaskPaneFactory : ICTPFactory
    {
        private readonly HostApplication app;

        public TaskPaneFactory(HostApplication app)
        {
            this.app = app;
        }

        public CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow)
        {
            Type type = FindProgId(CTPAxID) ?? throw new COMException("No control is registered as " + CTPAxID + ".");
            return app.Call(() => new TaskPane(app, (Control)Activator.CreateInstance(type), CTPTitle));
        }

        /// <summary>Searches the loaded assemblies, then those beside the program.</summary>
        private static Type FindProgId(string progId)
        {
            IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().Concat(
                Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").Select(Load).Where(a => a != null));
            return assemblies.SelectMany(Types).FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == progId));
        }

        private static Assembly Load(string file)
        {
            try { return Assembly.LoadFrom(file); }
            catch (BadImageFormatException) { return null; }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }

    internal sealed class TaskPane : CustomTaskPane
    {
        private readonly HostApplication app;
        private readonly GroupBox box;
        private MsoCTPDockPosition dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

        public TaskPane(HostApplication app, Control content, string title)
        {
            this.app = app;
            ContentControl = content;
            content.Dock = DockStyle.Fill;
            box = new GroupBox { Text = title, Width = 340, Dock = DockStyle.Right, Visible = false };
            box.Controls.Add(content);
            app.MainWindow.Controls.Add(box);
            // Docked after the controls above it (the ribbon, the document list), before the text.
            app.MainWindow.Controls.SetChildIndex(box, 1);
        }

        public object ContentControl { get; private set; }

        public bool Visible
        {
            get { return box.Visible; }
            set { app.Ui(() => box.Visible = value); }
        }

        /// <summary>Panes dock on the right of the main window, the only position the add-in asks for.</summary>
        public MsoCTPDockPosition DockPosition
        {
            get { return dockPosition; }
            set { dockPosition = value == MsoCTPDockPosition.msoCTPDockPositionRight ? value : throw new ArgumentOutOfRangeException("value"); }
        }

        public void Delete()
        {
            app.Ui(() =>
            {
                app.MainWindow.Controls.Remove(box);
                box.Dispose();
            });
        }
    }
}
