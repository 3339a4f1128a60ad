// Stand-in for SvnClient and SvnRepositoryClient of the SharpSvn library, a Windows mixed-mode
// assembly Mono cannot load. Each call runs Debian's svn (or svnadmin) --non-interactive, reads
// its --xml output, raises the args' Cancel event while the program runs (and stops it when asked)
// and its Notify event for each line the program reports.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SharpSvn
{
    public class SvnAuthentication
    {
        bool cleared;

        public NetworkCredential DefaultCredentials { get; set; }

        /// <summary>Drops the credentials; nothing is cached from this client afterwards.</summary>
        public void Clear()
        {
            DefaultCredentials = null;
            cleared = true;
        }

        internal IEnumerable<string> Arguments()
        {
            var c = DefaultCredentials;
            return (c == null ? new string[0] : new[] { "--username", c.UserName, "--password", c.Password })
                .Concat(cleared ? new[] { "--no-auth-cache" } : new string[0]);
        }
    }

    public class SvnClient : IDisposable
    {
        static readonly Regex RevisionLine = new Regex(@"revision (\d+)\.$", RegexOptions.Multiline);

        public SvnClient() { Authentication = new SvnAuthentication(); }

        public SvnAuthentication Authentication { get; private set; }

        public void Dispose() { }

        public bool CheckOut(SvnUriTarget url, string path)
        {
            Svn(null, "checkout", url.Argument, System.IO.Path.GetFullPath(path));
            return true;
        }

        public bool Update(ICollection<string> paths, SvnUpdateArgs args, out SvnUpdateResult result)
        {
            var depth = new[] { null, "empty", "files", "immediates", "infinity" }[(int)args.Depth];
            result = Result(Svn(args, new[] { "update", depth == null ? null : "--depth", depth }.Concat(paths.Select(Peg)).ToArray()),
                            r => new SvnUpdateResult(r));
            return true;
        }

        public bool Export(SvnTarget from, string toPath, SvnExportArgs args, out SvnUpdateResult result)
        {
            result = Result(Svn(args, "export", args.Overwrite ? "--force" : null, args.Revision == null ? null : "-r",
                                args.Revision == null ? null : args.Revision.ToString(), from.Argument, System.IO.Path.GetFullPath(toPath)),
                            r => new SvnUpdateResult(r));
            return true;
        }

        public bool Commit(string path, SvnCommitArgs args, out SvnCommitResult result)
        {
            // No result when there was nothing to commit.
            result = Result(Svn(args, "commit", "-m", args.LogMessage ?? "", args.KeepLocks ? "--no-unlock" : null, Peg(path)),
                            r => new SvnCommitResult(r));
            return true;
        }

        public bool Add(string path, SvnAddArgs args)
        {
            try
            {
                Svn(args, "add", args.AddParents ? "--parents" : null, args.Force ? "--force" : null, Peg(path));
            }
            // With parents the library looks up to the root for a versioned folder and reports
            // none; the svn program stops at the first folder with "is not a working copy".
            catch (SvnException e) when (args.AddParents && e.SvnErrorCode == SvnErrorCode.SVN_ERR_WC_NOT_WORKING_COPY)
            {
                throw SvnException.Create(SvnErrorCode.SVN_ERR_CLIENT_NO_VERSIONED_PARENT, e.Message);
            }
            return true;
        }

        public bool Lock(string path, SvnLockArgs args)
        {
            // Locking names each path from the folder of the targets.
            args.Folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            Svn(args, "lock", args.StealLock ? "--force" : null, args.Comment == null ? null : "-m", args.Comment, Peg(path));
            return true;
        }

        public bool Unlock(string path, SvnUnlockArgs args)
        {
            args.Folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            Svn(args, "unlock", args.BreakLock ? "--force" : null, Peg(path));
            return true;
        }

        public bool Revert(string path, SvnRevertArgs args)
        {
            Svn(args, "revert", Peg(path));
            return true;
        }

        public bool Resolved(string path)
        {
            Svn(null, "resolve", "--accept", "working", Peg(path));
            return true;
        }

        public bool CleanUp(string path, SvnCleanUpArgs args)
        {
            Svn(args, "cleanup", Peg(path));
            return true;
        }

        public bool SetProperty(string path, string name, string value)
        {
            Svn(null, "propset", name, value, Peg(path));
            return true;
        }

        public bool DeleteProperty(string path, string name)
        {
            Svn(null, "propdel", name, Peg(path));
            return true;
        }

        /// <summary>Gives null when the property is not set.</summary>
        public bool GetProperty(SvnTarget target, string name, out string value)
        {
            value = PropertyValue(target, name);
            return true;
        }

        public bool TryGetProperty(SvnTarget target, string name, out string value)
        {
            value = PropertyValue(target, name);
            return value != null;
        }

        string PropertyValue(SvnTarget target, string name)
        {
            return Xml(null, "proplist", "-v", target.Argument).Descendants("property")
                .Where(p => (string)p.Attribute("name") == name).Select(p => p.Value).FirstOrDefault();
        }

        /// <summary>The newest entries first, at most args.Limit of them when it is set.</summary>
        public bool GetLog(string path, SvnLogArgs args, out Collection<SvnLogEventArgs> logItems)
        {
            var log = Xml(args, "log", args.Limit > 0 ? "-l" : null, args.Limit > 0 ? args.Limit.ToString() : null, Peg(path));
            logItems = new Collection<SvnLogEventArgs>(log.Descendants("logentry").Select(e => new SvnLogEventArgs(e)).ToList());
            return true;
        }

        /// <summary>
        /// Like svn status, only the entries with something to report (changed, unversioned,
        /// locked, out of date); the versioned ones carry their URL and working-copy details.
        /// </summary>
        public bool GetStatus(string path, SvnStatusArgs args, out Collection<SvnStatusEventArgs> statuses)
        {
            var status = Xml(args, "status", args.RetrieveRemoteStatus ? "-u" : null, Peg(path));
            statuses = new Collection<SvnStatusEventArgs>(status.Descendants("entry").Select(e => new SvnStatusEventArgs(e)).ToList());
            var versioned = statuses.Where(s => s.LocalContentStatus != SvnStatus.NotVersioned && s.LocalContentStatus != SvnStatus.Ignored && s.LocalContentStatus != SvnStatus.None).ToList();
            if (versioned.Count > 0)
            {
                var infos = Infos(args, versioned.Select(s => Peg(s.FullPath)).ToArray()).ToDictionary(i => i.FullPath);
                foreach (var s in versioned)
                    s.SetInfo(infos[s.FullPath]);
            }
            return true;
        }

        public bool GetInfo(SvnTarget target, SvnInfoArgs args, out SvnInfoEventArgs info)
        {
            info = Infos(args, target.Argument).First();
            return true;
        }

        /// <summary>Null when the path is not in a working copy.</summary>
        public Uri GetUriFromWorkingCopy(string path)
        {
            try
            {
                return Infos(null, Peg(path)).First().Uri;
            }
            catch (SvnException)
            {
                return null;
            }
        }

        IEnumerable<SvnInfoEventArgs> Infos(SvnClientArgs args, params string[] targets)
        {
            return Xml(args, new[] { "info" }.Concat(targets).ToArray()).Descendants("entry").Select(e => new SvnInfoEventArgs(e)).ToList();
        }

        static string Peg(string path)
        {
            return new SvnPathTarget(path).Argument;
        }

        static T Result<T>(string output, Func<long, T> create) where T : class
        {
            var m = RevisionLine.Matches(output).Cast<Match>().LastOrDefault();
            return m == null ? null : create(long.Parse(m.Groups[1].Value));
        }

        XDocument Xml(SvnClientArgs args, params string[] arguments)
        {
            return XDocument.Parse(SvnProcess.Run("svn", args, false, new[] { "--xml" }.Concat(arguments).Concat(Common())));
        }

        string Svn(SvnClientArgs args, params string[] arguments)
        {
            return SvnProcess.Run("svn", args, true, arguments.Concat(Common()));
        }

        IEnumerable<string> Common()
        {
            return new[] { "--non-interactive" }.Concat(Authentication.Arguments());
        }
    }

    public class SvnRepositoryClient : IDisposable
    {
        public bool CreateRepository(string path)
        {
            SvnProcess.Run("svnadmin", null, false, new[] { "create", System.IO.Path.GetFullPath(path) });
            return true;
        }

        public void Dispose() { }
    }

    static class SvnProcess
    {
        /// <summary>
        /// Runs the program and returns what it printed. Cancel is asked before the start and
        /// then at every line and every 50 ms; Notify is raised (on the calling thread) for the
        /// lines that report a notification when notify is set.
        /// </summary>
        internal static string Run(string program, SvnClientArgs args, bool notify, IEnumerable<string> arguments)
        {
            if (args != null && args.IsCancelled())
                throw Cancelled();
            var start = new ProcessStartInfo(program, string.Join(" ", arguments.Where(a => a != null).Select(Quote)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            };
            start.EnvironmentVariables["LC_ALL"] = "C.UTF-8";
            // svn reports paths relative to its working folder (commit: to the folder both share).
            start.WorkingDirectory = "/";
            var lines = new BlockingCollection<string>();
            var output = new StringBuilder();
            var errors = new StringBuilder();
            using (var process = new Process { StartInfo = start })
            {
                process.OutputDataReceived += (s, e) => { if (e.Data == null) lines.CompleteAdding(); else lines.Add(e.Data); };
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                try
                {
                    while (!lines.IsCompleted)
                    {
                        if (args != null && args.IsCancelled())
                            throw Cancelled();
                        string line;
                        if (lines.TryTake(out line, 50))
                        {
                            output.AppendLine(line);
                            if (notify && args != null)
                                args.OnOutputLine(line);
                        }
                    }
                    process.WaitForExit();
                }
                finally
                {
                    // Stopped as Ctrl+C stops it, svn ends at its next cancel check and releases
                    // its working copy lock, as the library's cancel does; if it can't, it is killed.
                    if (!process.HasExited)
                    {
                        kill(process.Id, SIGINT);
                        if (!process.WaitForExit(3000))
                            process.Kill();
                    }
                }
                lock (errors)
                    SvnException.ThrowIfFailed(process.ExitCode, errors.ToString());
            }
            return output.ToString();
        }

        /// <summary>A path as the program, run at the root, reports it.</summary>
        internal static string FullPath(string printed, string folder = "/")
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, printed));
        }

        const int SIGINT = 2;

        [DllImport("libc")]
        static extern int kill(int pid, int signal);

        static SvnException Cancelled()
        {
            return SvnException.Create(SvnErrorCode.SVN_ERR_CANCELLED, "The operation was interrupted");
        }

        // Mono splits the argument string as a shell does: inside double quotes, \ escapes \ and ".
        static string Quote(string argument)
        {
            return "\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
