/*
 * A base class for the xUnit host tests. It clears the licence values in the registry and restores
 * them afterwards, and it makes a fresh temporary folder for each test class instance. Load starts
 * a Word or Excel host, connects the add-in in Office's call order and parses its ribbon XML.
 * Callback then invokes the methods that XML names, by reflection. A WinForms timer polls for
 * modal forms every 200 ms, records each one and either hands it to the test's answer function or
 * closes it. Run and CommittedDocument drive the svn command-line tools to build a repository and
 * working copy. Open and Callback need Load to have run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Licensing;
using Licensing.Core;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

// Mono's WinForms runs on one thread: the host tests' classes must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Addin.Tests
{
    /// <summary>
    /// The add-in loaded into the stand-in host as Office loads it: OnConnection, the task pane
    /// factory, OnStartupComplete, GetCustomUI, and the ribbon XML's callbacks called by name.
    /// Dialogs are answered from the host thread's message loop as a user would; every dialog
    /// shown is recorded. The licence lives in the registry, so it is saved and restored around
    /// each test.
    /// </summary>
    public abstract class AddinHarness : IDisposable
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER that holds the License and LicensedTo values;
        /// CommitUpdateTests also sets MyVersionedDocuments here.
        /// </summary>
        protected const string SoftwareKey = @"Software\SolbeRa";
        /// <summary>
        /// The value found before the test, or null when there was none; Restore then deletes the
        /// value again.
        /// </summary>
        protected readonly object savedLicense;
        protected readonly object savedName;
        /// <summary>
        /// Unique per instance; xUnit creates a new instance for each test, so tests never share
        /// files. The folder is deleted recursively in Dispose.
        /// </summary>
        protected readonly string temp = Path.Combine(Path.GetTempPath(), "addin-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The text of every modal form, in the order first seen: a message box's message,
        /// otherwise the form's title.
        /// </summary>
        protected readonly List<string> dialogs = new List<string>();
        /// <summary>
        /// seen makes each form be recorded and offered to answer only once. answered keeps the
        /// forms that answer took over out of the closing loop.
        /// </summary>
        protected readonly HashSet<Form> seen = new HashSet<Form>();
        protected readonly HashSet<Form> answered = new HashSet<Form>();
        /// <summary>
        /// The default refuses every form, so each dialog is recorded and then closed by the timer.
        /// </summary>
        protected Func<Form, bool> answer = form => false;
        protected HostApplication host;
        protected object connect;
        protected XElement ribbon;
        protected Timer dialogTimer;
        protected readonly RibbonUI ribbonUI = new RibbonUI();

        /// <summary>
        /// Both licence values are removed, so every test starts with no licence and the add-in has
        /// to generate or read one itself.
        /// </summary>
        protected AddinHarness()
        {
            Directory.CreateDirectory(temp);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftwareKey))
            {
                savedLicense = key.GetValue("License");
                savedName = key.GetValue("LicensedTo");
                key.DeleteValue("License", false);
                key.DeleteValue("LicensedTo", false);
            }
        }

        public void Dispose()
        {
            // connect is set only after Load has created the timer and shown the window, so all
            // three exist here.
            if (connect != null)
            {
                Array custom = new object[0];
                ((IDTExtensibility2)connect).OnBeginShutdown(ref custom);
                dialogTimer.Dispose();
                host.MainWindow.Dispose();
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftwareKey))
            {
                Restore(key, "License", savedLicense);
                Restore(key, "LicensedTo", savedName);
            }
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// A null value means the name did not exist before, so it is deleted rather than written.
        /// </summary>
        protected static void Restore(RegistryKey key, string name, object value)
        {
            if (value == null) key.DeleteValue(name, false);
            else key.SetValue(name, value);
        }

        protected static string StoredLicense
        {
            // The key exists because the constructor creates it. The result is null when no
            // License value is stored.
            get { return (string)Registry.CurrentUser.OpenSubKey(SoftwareKey).GetValue("License"); }
        }

        protected void Load(string hostName)
        {
            // Any name other than "word" loads Excel.
            bool word = hostName == "word";
            host = word ? (HostApplication)new Word.ApplicationClass() : new Excel.ApplicationClass();
            host.MainWindow.Show();
            // Lets the window finish showing before the timer and the add-in start.
            Application.DoEvents();
            // A WinForms timer ticks on the host thread's message loop. It therefore keeps firing
            // while a dialog's own modal loop runs inside ShowDialog, and that is how dialogs get
            // answered.
            dialogTimer = new Timer { Interval = 200 };
            dialogTimer.Tick += delegate
            {
                // The snapshot is taken with ToArray because Close removes forms from OpenForms
                // while the loop runs.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !answered.Contains(f)).ToArray())
                {
                    if (seen.Add(form))
                    {
                        // A form type with a private msgbox_text field has that text recorded; any
                        // other form has its title recorded.
                        FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        dialogs.Add(message != null ? (string)message.GetValue(form) : form.Text);
                        // When answer returns true, the test has dealt with the form and the timer
                        // never closes it. When it returns false, the form is closed later in this
                        // same pass.
                        if (answer(form))
                        {
                            answered.Add(form);
                            continue;
                        }
                    }
                    // Unanswered dialogs are closed, again each tick while one refuses to close.
                    form.Close();
                }
            };
            dialogTimer.Start();

            connect = word ? (object)new SolbeRa.Word.SharedAddin.Connect() : new SolbeRa.Excel.SharedAddin.Connect();
            // The order follows Office: OnConnection, then the task pane factory, then
            // OnStartupComplete, and only then the ribbon.
            Array custom = new object[0];
            ((IDTExtensibility2)connect).OnConnection(host, ext_ConnectMode.ext_cm_Startup, new COMAddIn("SolbeRa"), ref custom);
            ((ICustomTaskPaneConsumer)connect).CTPFactoryAvailable(host.CTPFactory);
            ((IDTExtensibility2)connect).OnStartupComplete(ref custom);
            // The ribbon id passed selects the Word or the Excel ribbon XML.
            ribbon = XElement.Parse(((IRibbonExtensibility)connect).GetCustomUI(word ? "Microsoft.Word.Document" : "Microsoft.Excel.Workbook"));
            // The root's onLoad attribute names the method that receives ribbonUI.
            Call((string)ribbon.Attribute("onLoad"), ribbonUI);
        }

        protected void Open(string path)
        {
            // Word's Open takes its path as a ref object; Excel's takes a string.
            object file = path;
            if (host is Word.Application) ((Word.Application)host).Documents.Open(ref file);
            else ((Excel.Application)host).Workbooks.Open(path);
        }

        /// <summary>The callback the ribbon XML names for the control, called as Office calls it.</summary>
        protected object Callback(string id, string callback, params object[] args)
        {
            // Single throws when no control, or more than one, has this id.
            XElement element = ribbon.Descendants().Single(e => (string)e.Attribute("id") == id);
            // An IRibbonControl for the id goes first, as Office passes it. For example,
            // Callback("edStatus", "getLabel") invokes the method named in edStatus's getLabel
            // attribute with that control alone.
            return Call((string)element.Attribute(callback), new object[] { new RibbonControl(id) }.Concat(args).ToArray());
        }

        protected object Call(string method, params object[] args)
        {
            // The method is looked up by name among public methods. GetMethod throws
            // AmbiguousMatchException for an overloaded name, and exceptions the callback throws
            // come back wrapped in TargetInvocationException.
            return connect.GetType().GetMethod(method).Invoke(connect, args);
        }

        protected static string Text(Form form, string control)
        {
            // Searches all nested controls and needs exactly one control with that name.
            return form.Controls.Find(control, true).Single().Text;
        }

        protected static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true).Single()).PerformClick();
        }

        protected static IEnumerable<Control> Descendants(Control control)
        {
            // Depth-first, with each control listed before its own children.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>Runs the program to its end and returns what it wrote; it must succeed.</summary>
        protected static string Run(string program, params string[] args)
        {
            // Each argument is wrapped in double quotes so that paths containing spaces stay
            // single arguments.
            var start = new ProcessStartInfo(program, string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                string error = process.StandardError.ReadToEnd();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A failure message carries the command line and whatever the program wrote to
                // standard error.
                Assert.True(process.ExitCode == 0, program + " " + string.Join(" ", args) + ": " + error);
                return output;
            }
        }

        /// <summary>A repository with the file committed in a working copy checked out of it.</summary>
        protected string CommittedDocument(string name)
        {
            // Fixed folder names, so this can run only once per test. Tests that need a second
            // checkout use a folder named "other".
            string repository = Path.Combine(temp, "repo");
            string workingCopy = Path.Combine(temp, "wc");
            Run("svnadmin", "create", repository);
            // The file URI is built from the repository path.
            Run("svn", "checkout", "-q", new Uri(repository).AbsoluteUri, workingCopy);
            string document = Path.Combine(workingCopy, name);
            // The first committed revision holds exactly "content"; MergeFrom's test checks that
            // the file still reads this.
            File.WriteAllText(document, "content");
            Run("svn", "add", "-q", document);
            Run("svn", "commit", "-q", "-m", "first", workingCopy);
            return document;
        }

        protected sealed class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id) { Id = id; }
            public string Id { get; private set; }
        }

        /// <summary>The host's ribbon; the stand-in reads the controls only when the test asks.</summary>
        protected sealed class RibbonUI : IRibbonUI
        {
            /// <summary>
            /// Counts both kinds of invalidation; nothing here re-reads the controls afterwards.
            /// </summary>
            public int Invalidations;
            public void Invalidate() { Invalidations++; }
            public void InvalidateControl(string ControlID) { Invalidations++; }
        }
    }
}
