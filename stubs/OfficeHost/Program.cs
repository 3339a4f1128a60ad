// The short host example, standing in for Word or Excel starting with the add-in registered:
//   OfficeHost word|excel <document> [control ids]
// Shows the stand-in host's window (stubs/Office), connects the add-in as Office does, binds its
// ribbon (Ribbon.cs), opens the document through the host so the add-in's events fire, clicks the
// given controls in order, and shuts the add-in down when the window closes.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;

namespace OfficeHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "word" && args[0] != "excel")
            {
                Console.Error.WriteLine("usage: OfficeHost word|excel <document> [control ids to click]");
                return 2;
            }
            bool word = args[0] == "word";
            HostApplication host = word ? (HostApplication)new Word.ApplicationClass() : new Excel.ApplicationClass();
            object connect = word ? (object)new SolbeRa.Word.SharedAddin.Connect() : new SolbeRa.Excel.SharedAddin.Connect();
            var addin = (IDTExtensibility2)connect;
            Array custom = new object[0];
            var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(connect.GetType(), typeof(ProgIdAttribute));

            addin.OnConnection(host, ext_ConnectMode.ext_cm_Startup, new COMAddIn(progId.Value), ref custom);
            ((ICustomTaskPaneConsumer)connect).CTPFactoryAvailable(host.CTPFactory);
            addin.OnStartupComplete(ref custom);
            var ribbon = new Ribbon(connect, ((IRibbonExtensibility)connect).GetCustomUI(word ? "Microsoft.Word.Document" : "Microsoft.Excel.Workbook"));
            host.MainWindow.Controls.Add(ribbon.Panel);
            ribbon.Load();

            host.MainWindow.Shown += (s, e) =>
            {
                object file = args[1];
                if (word) ((Word.Application)host).Documents.Open(ref file);
                else ((Excel.Application)host).Workbooks.Open(args[1]);
                foreach (string id in args.Skip(2))
                    ribbon.Click(id);
            };
            host.MainWindow.FormClosed += (s, e) =>
            {
                addin.OnBeginShutdown(ref custom);
                addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            };
            Application.Run(host.MainWindow);
            return 0;
        }
    }
}
