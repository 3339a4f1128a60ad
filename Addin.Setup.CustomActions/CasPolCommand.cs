using System;
using System.Diagnostics;
using System.IO;
using Addin.Setup.CustomActions.Exceptions;
using Utils.Logging;

namespace Addin.Setup.CustomActions
{

    /// <summary>
    /// Provides access to the Caspol (Code Access Security Policy Tool) utility.
    /// </summary>
    public static class CasPolCommand
    {

        /// <summary>
        /// Invokes Caspol (Code Access Security Policy Tool) with the specified arguments in a new process.
        /// </summary>
        /// <param name="frameworkFolder">
        /// Path to the .Net Framework folder. 
        /// Cannot be <see langword="null"/> or empty.
        /// </param>
        /// <param name="arguments">Arguments to pass. Cannot be <see langword="null"/> or empty.</param>
        /// <exception cref="System.ArgumentNullException">
        /// If value of <paramref name="frameworkFolder"/> or <paramref name="arguments"/> is <see langword="null"/> or empty.
        /// </exception>
        /// <exception cref="CasPolExecutionException">
        /// If unexpected error occured during the execution of the Caspol utility. 
        /// This exception always contains an error message within, which can be retrieved by the 
        /// <see cref="P:System.Exception.Message">Exception.Message</see> property.
        /// </exception>
        /// <exception cref="System.ApplicationException">
        /// If Caspol returned non zero value as the result of its execution. 
        /// This exception always contains an error message within, which can be retrieved by the 
        /// <see cref="P:System.Exception.Message">Exception.Message</see> property.
        /// </exception>
        public static void Execute(string frameworkFolder, string arguments)
        {
            if (String.IsNullOrEmpty(frameworkFolder))
            {
                throw new ArgumentNullException("frameworkFolder");
            }
            if (String.IsNullOrEmpty(arguments))
            {
                throw new ArgumentNullException("arguments");
            }

            int exitCode = 0;
            string output = null;
            try
            {
                // The working directory is the framework folder, so caspol runs next to its own
                // configuration. UseShellExecute must be false; otherwise the stream redirection
                // below is not allowed.
                ProcessStartInfo processInfo = new ProcessStartInfo(Path.Combine(frameworkFolder, "caspol.exe")) {
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = frameworkFolder,
                    Arguments = arguments,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false
                };
                using (Process process = Process.Start(processInfo))
                {
                    // Standard output is read to the end before WaitForExit. If the order were
                    // reversed, a full output pipe could block caspol while this process waits for it
                    // to exit.
                    output = process.StandardOutput.ReadToEnd();
                    Logger.WriteDebugFormat(LogSource.InstallerUtils, "CasPol.exe output: {0}", output);
                    // WaitForExit without a timeout blocks until caspol ends. The HasExited check
                    // below therefore always passes, and exitCode stays 0 only on a zero exit.
                    process.WaitForExit();
                    if (process.HasExited)
                    {
                        exitCode = process.ExitCode;
                    }
                }
            }
            catch (Exception e)
            {
                // Failure to start or read the process is wrapped, so callers can tell it apart
                // from the ApplicationException thrown for a non-zero exit code.
                throw new CasPolExecutionException(Messages.CasPolExecuteError, e);
            }

            // Caspol always ouputs a copyright notice.
            // In addition, it outputs error message only if non zero return code.
            // We want to output the exact error message if it is the only output.
            if (exitCode != 0)
            {
                /*
                    Let's process caspol.exe output.
                    It can not be empty, bacause Caspol always ouputs a copyright notice.
                */

                string exceptionMessage = null;
                if (!string.IsNullOrEmpty(output))
                {
                    // Splitting on '\n' leaves a trailing '\r' on each line under Windows line
                    // endings. The Trim below removes it.
                    string[] lines = output.Split('\n');

                    // First line is a start of caspol's copyright message, second is an empty line - pass them
                    for (int i = 2; i < lines.Length; i++)
                        {
                        string line = lines[i].Trim();
                        // The first non empty string is the right message
                        if (!string.IsNullOrEmpty(line))
                        {
                            exceptionMessage = line;
                            break;
                        }
                    }
                }
                // If the output has two lines or fewer, or only blank lines after them, the
                // generic message is used.
                if (string.IsNullOrEmpty(exceptionMessage))
                {
                    // No expected messages was modified, let's use default.
                    exceptionMessage = Messages.CasPolExecuteError;
                }
                throw new ApplicationException(exceptionMessage);
            }
        }
    }
}
