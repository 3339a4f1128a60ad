/*
 * Starts processes and searches the running ones. Run starts a command at once and turns any
 * exception into a logged false. CreateDefaultProcess only prepares a Process, which the caller
 * must start and dispose. The search methods scan every running process by window title or by
 * process name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Utils.Processes
{
    public static class ProcessHelper
    {
        public static bool Run(string path, string args)
        {
            try
            {
                // The Process object is disposed when the block ends; the started program keeps
                // running, but no handle to it is kept.
                using (var proc = new Process())
                {
                    proc.StartInfo = new ProcessStartInfo(path, args);
                    proc.EnableRaisingEvents = true;
                    // Start returns false when no new process is started. Exceptions are logged
                    // below and also reported as false.
                    return proc.Start();
                }
            }
            catch (Exception ex)
            {
                Logging.Logger.WriteErrorFormat(Logging.LogSource.Utils, "Error during start '{0} {1}': {2}", path, args, ex);
                return false;
            }
        }

        public static List<Process> GetProcessesByWindowTitle(string title)
        {
            var found = new List<Process>();
            foreach (Process process in Process.GetProcesses())
            {
                // Matches titles exactly and with case. Processes without a main window have an
                // empty title, so an empty title matches all of them.
                if (process.MainWindowTitle == title)
                {
                    found.Add(process);
                }
            }
            return found;
        }

        public static Process CreateDefaultProcess(IntPtr errorDialogHandle, string workingDir,
            string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo();

            // A bare file name is combined with workingDir, so "tool.exe" with "C:\w" becomes
            // "C:\w\tool.exe". With a null working directory the name stays as given.
            if (String.IsNullOrEmpty(Path.GetDirectoryName(fileName)))
            {
                startInfo.FileName = Path.Combine(workingDir ?? "", fileName);
            }
            else
            {
                startInfo.FileName = fileName;
            }
            startInfo.Arguments = arguments;

            if (!String.IsNullOrEmpty(workingDir))
            {
                startInfo.WorkingDirectory = workingDir;
            }
            // With ErrorDialog set, a failed start shows an error dialog, owned by the given
            // window when its handle is nonzero.
            startInfo.ErrorDialog = true;
            if (errorDialogHandle != IntPtr.Zero)
            {
                startInfo.ErrorDialogParentHandle = errorDialogHandle;
            }

            var process = new Process();
            // Lets the returned process raise its Exited event.
            process.EnableRaisingEvents = true;
            process.StartInfo = startInfo;

            return process;
        }

        public static bool IsWord20072010Running()
        {
            foreach (Process process in Process.GetProcesses())
            {
                // Compares the exact, case-sensitive process name, which has no ".exe" suffix.
                if (process.ProcessName.Equals("WINWORD"))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsExcel20072010Running()
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.Equals("EXCEL"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
