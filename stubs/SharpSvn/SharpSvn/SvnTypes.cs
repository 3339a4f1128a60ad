// Stand-in for the targets, argument, event and result types of the SharpSvn library (a Windows
// mixed-mode assembly Mono cannot load); filled from the svn program's --xml and text output.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SharpSvn
{
    /// <summary>
    /// Carries the targets, options, notifications and results that the client methods pass to the
    /// svn program and read back from it. A target becomes one command-line argument: an absolute
    /// URL, or a full path followed by a peg "@". An args object asks the caller about cancelling
    /// through its Cancel event. It raises Notify for each output line that Parse recognises,
    /// trying the update column format first and then a list of fixed message patterns, with paths
    /// resolved against Folder. Info, status and log entries are built from the program's XML
    /// elements, and versioned status entries get their URL and working-copy details afterwards
    /// through SetInfo.
    /// </summary>
    public enum SvnDepth { Unknown, Empty, Files, Children, Infinity }
    public enum SvnStatus { None, NotVersioned, Normal, Added, Missing, Deleted, Replaced, Modified, Merged, Conflicted, Ignored, Obstructed, External, Incomplete }
    public enum SvnSchedule { Normal, Add, Delete, Replace }
    public enum SvnNotifyState { None, Unknown, Unchanged, Changed, Merged, Conflicted }
    public enum SvnNotifyAction
    {
        Add, Copy, Delete, Restore, Revert, RevertFailed, Resolved, Skip, UpdateDelete, UpdateAdd, UpdateUpdate,
        UpdateCompleted, UpdateExternal, StatusCompleted, StatusExternal, CommitModified, CommitAdded, CommitDeleted,
        CommitReplaced, CommitSendData, BlameRevision, LockLocked, LockUnlocked, LockFailedLock, LockFailedUnlock,
        Exists, ChangeListSet, ChangeListClear, ChangeListMoved, MergeBegin, MergeBeginForeign, UpdateReplace,
        PropertyAdded, PropertyModified, PropertyDeleted, PropertyDeletedNonExistent, RevisionPropertySet,
        RevisionPropertyDeleted, MergeCompleted, TreeConflict, ExternalFailed, UpdateStarted
    }

    /// <summary>A revision number; a long converts to it.</summary>
    public sealed class SvnRevision
    {
        /// <summary>
        /// This stub holds only a revision number, whereas SharpSvn's SvnRevision can also name
        /// Head, Base, Working or a date.
        /// </summary>
        readonly long number;
        public SvnRevision(long number) { this.number = number; }
        public static implicit operator SvnRevision(long number) { return new SvnRevision(number); }
        public override string ToString() { return number.ToString(); }
    }

    public abstract class SvnTarget
    {
        /// <summary>The target as the svn program takes it on its command line.</summary>
        internal abstract string Argument { get; }
    }

    public class SvnUriTarget : SvnTarget
    {
        readonly string uri;
        public SvnUriTarget(string uri) { this.uri = new Uri(uri).AbsoluteUri; }
        internal override string Argument { get { return uri; } }
    }

    public class SvnPathTarget : SvnTarget
    {
        readonly string path;
        readonly SvnRevision revision;
        public SvnPathTarget(string path) : this(path, null) { }
        public SvnPathTarget(string path, SvnRevision revision) { this.path = path; this.revision = revision; }
        // A trailing "@" (the peg revision) keeps an "@" inside the file name from being read as one.
        internal override string Argument { get { return Path.GetFullPath(path) + "@" + revision; } }
    }

    public class SvnCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class SvnNotifyEventArgs : EventArgs
    {
        // The lines the svn program prints for each notification, with the path in group p.
        static readonly Tuple<Regex, SvnNotifyAction>[] Lines =
        {
            Tuple.Create(new Regex("^Updating '(?<p>.+)':$"), SvnNotifyAction.UpdateStarted),
            Tuple.Create(new Regex("^Fetching external item into '(?<p>.+)':$"), SvnNotifyAction.UpdateExternal),
            Tuple.Create(new Regex(@"^(?:Updated to|At|Checked out|Exported) revision \d+\.$"), SvnNotifyAction.UpdateCompleted),
            Tuple.Create(new Regex("^Restored '(?<p>.+)'$"), SvnNotifyAction.Restore),
            Tuple.Create(new Regex("^Skipped (?:missing target: )?'(?<p>.+?)'"), SvnNotifyAction.Skip),
            Tuple.Create(new Regex(@"^Sending +(?:\(bin\) +)?(?<p>.+)$"), SvnNotifyAction.CommitModified),
            Tuple.Create(new Regex(@"^Adding +(?:\(bin\) +)?(?<p>.+)$"), SvnNotifyAction.CommitAdded),
            Tuple.Create(new Regex(@"^Deleting +(?:\(bin\) +)?(?<p>.+)$"), SvnNotifyAction.CommitDeleted),
            Tuple.Create(new Regex(@"^Replacing +(?:\(bin\) +)?(?<p>.+)$"), SvnNotifyAction.CommitReplaced),
            Tuple.Create(new Regex("^Transmitting file data"), SvnNotifyAction.CommitSendData),
            Tuple.Create(new Regex(@"^'(?<p>.+)' locked by user '.*'\.$"), SvnNotifyAction.LockLocked),
            Tuple.Create(new Regex(@"^'(?<p>.+)' unlocked\.$"), SvnNotifyAction.LockUnlocked),
            Tuple.Create(new Regex("^Reverted '(?<p>.+)'$"), SvnNotifyAction.Revert)
        };
        // Update, checkout and export: content, property, lock and tree-conflict columns, then the path.
        static readonly Regex Columns = new Regex(@"^([ADUCGER ])([ UCG])[ B]([ C]) (\S.*)$");
        static readonly SvnNotifyAction[] ContentActions = { SvnNotifyAction.UpdateAdd, SvnNotifyAction.UpdateDelete, SvnNotifyAction.Exists, SvnNotifyAction.UpdateReplace };
        static readonly SvnNotifyState[] PropertyStates = { SvnNotifyState.Unchanged, SvnNotifyState.Changed, SvnNotifyState.Conflicted, SvnNotifyState.Merged };

        public SvnNotifyAction Action { get; private set; }
        public string Path { get; private set; }
        public SvnNotifyState PropertyState { get; private set; }

        /// <summary>The notification a line of the program's output reports, or null.</summary>
        internal static SvnNotifyEventArgs Parse(string line, string folder)
        {
            var m = Columns.Match(line);
            if (m.Success && m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value != "   ")
            {
                int content = "ADER".IndexOf(m.Groups[1].Value[0]);
                var action = m.Groups[3].Value == "C" ? SvnNotifyAction.TreeConflict
                    : content >= 0 ? ContentActions[content] : SvnNotifyAction.UpdateUpdate;
                var state = PropertyStates[" UCG".IndexOf(m.Groups[2].Value[0])];
                return new SvnNotifyEventArgs { Action = action, Path = SvnProcess.FullPath(m.Groups[4].Value), PropertyState = state };
            }
            foreach (var entry in Lines)
            {
                m = entry.Item1.Match(line);
                if (m.Success)
                    return new SvnNotifyEventArgs { Action = entry.Item2, Path = m.Groups["p"].Success ? SvnProcess.FullPath(m.Groups["p"].Value, folder) : null, PropertyState = SvnNotifyState.None };
            }
            return null;
        }
    }

    public abstract class SvnClientArgs
    {
        public event EventHandler<SvnCancelEventArgs> Cancel;
        public event EventHandler<SvnNotifyEventArgs> Notify;

        internal bool IsCancelled()
        {
            var e = new SvnCancelEventArgs();
            if (Cancel != null)
                Cancel(this, e);
            return e.Cancel;
        }

        /// <summary>The folder the program names notified paths from: its working folder, the root.</summary>
        internal string Folder = "/";

        internal void OnOutputLine(string line)
        {
            var e = Notify != null ? SvnNotifyEventArgs.Parse(line, Folder) : null;
            if (e != null)
                Notify(this, e);
        }
    }

    public class SvnLockArgs : SvnClientArgs { public bool StealLock { get; set; } public string Comment { get; set; } }
    public class SvnUnlockArgs : SvnClientArgs { public bool BreakLock { get; set; } }
    public class SvnUpdateArgs : SvnClientArgs { public SvnDepth Depth { get; set; } }
    public class SvnStatusArgs : SvnClientArgs { public bool RetrieveRemoteStatus { get; set; } }
    public class SvnLogArgs : SvnClientArgs { public int Limit { get; set; } }
    public class SvnExportArgs : SvnClientArgs { public bool Overwrite { get; set; } public SvnRevision Revision { get; set; } }
    public class SvnAddArgs : SvnClientArgs { public bool AddParents { get; set; } public bool Force { get; set; } }
    public class SvnCommitArgs : SvnClientArgs { public string LogMessage { get; set; } public bool KeepLocks { get; set; } }
    public class SvnRevertArgs : SvnClientArgs { }
    public class SvnCleanUpArgs : SvnClientArgs { }
    public class SvnInfoArgs : SvnClientArgs { }

    public class SvnUpdateResult
    {
        internal SvnUpdateResult(long revision) { Revision = revision; }
        public long Revision { get; private set; }
    }

    public class SvnCommitResult
    {
        internal SvnCommitResult(long revision) { Revision = revision; }
        public long Revision { get; private set; }
    }

    public class SvnLockInfo
    {
        public string Token { get; internal set; }
        public string Owner { get; internal set; }
    }

    /// <summary>Conflict files (full paths) and the lock this working copy holds.</summary>
    public class SvnWorkingCopyInfo
    {
        public string ConflictWorkFile { get; internal set; }
        public string ConflictOldFile { get; internal set; }
        public string ConflictNewFile { get; internal set; }
        public string LockToken { get; internal set; }
        public string LockOwner { get; internal set; }
    }

    /// <summary>Present on a status when the node is tree-conflicted.</summary>
    public class SvnConflictData { }

    /// <summary>One entry of "svn info --xml".</summary>
    public class SvnInfoEventArgs : EventArgs
    {
        internal SvnInfoEventArgs(XElement e)
        {
            FullPath = SvnProcess.FullPath((string)e.Attribute("path"));
            Uri = new Uri((string)e.Element("url"));
            RepositoryRoot = new Uri((string)e.Element("repository").Element("root"));
            long revision;
            Revision = long.TryParse((string)e.Attribute("revision"), out revision) ? revision : -1;
            var schedule = (string)e.Elements("wc-info").Elements("schedule").FirstOrDefault();
            Schedule = schedule == null ? SvnSchedule.Normal : (SvnSchedule)Enum.Parse(typeof(SvnSchedule), schedule, true);
            var conflict = e.Elements("conflict").FirstOrDefault(c => (string)c.Attribute("type") == "text");
            if (conflict != null)
            {
                ConflictOld = (string)conflict.Element("prev-base-file");
                ConflictWork = (string)conflict.Element("prev-wc-file");
                ConflictNew = (string)conflict.Element("cur-base-file");
            }
            var lockElement = e.Element("lock");
            if (lockElement != null)
                Lock = new SvnLockInfo { Token = (string)lockElement.Element("token"), Owner = (string)lockElement.Element("owner") };
        }

        internal string FullPath { get; private set; }
        public Uri Uri { get; private set; }
        public Uri RepositoryRoot { get; private set; }
        public long Revision { get; private set; }
        public SvnSchedule Schedule { get; private set; }
        public string ConflictWork { get; private set; }
        public string ConflictOld { get; private set; }
        public string ConflictNew { get; private set; }
        public SvnLockInfo Lock { get; private set; }
    }

    /// <summary>One entry of "svn status --xml"; Uri and WorkingCopyInfo come from svn info.</summary>
    public class SvnStatusEventArgs : EventArgs
    {
        internal SvnStatusEventArgs(XElement e)
        {
            FullPath = SvnProcess.FullPath((string)e.Attribute("path"));
            var wc = e.Element("wc-status");
            LocalContentStatus = ParseStatus((string)wc.Attribute("item"));
            LocalPropertyStatus = ParseStatus((string)wc.Attribute("props"));
            Wedged = (string)wc.Attribute("wc-locked") == "true";
            if ((string)wc.Attribute("tree-conflicted") == "true")
                TreeConflict = new SvnConflictData();
            var remote = (string)e.Elements("repos-status").Attributes("item").FirstOrDefault();
            IsRemoteUpdated = remote != null && remote != "none";
        }

        static SvnStatus ParseStatus(string value)
        {
            return value == "unversioned" ? SvnStatus.NotVersioned : (SvnStatus)Enum.Parse(typeof(SvnStatus), value, true);
        }

        internal void SetInfo(SvnInfoEventArgs info)
        {
            Uri = info.Uri;
            WorkingCopyInfo = new SvnWorkingCopyInfo
            {
                ConflictWorkFile = info.ConflictWork,
                ConflictOldFile = info.ConflictOld,
                ConflictNewFile = info.ConflictNew,
                LockToken = info.Lock == null ? null : info.Lock.Token,
                LockOwner = info.Lock == null ? null : info.Lock.Owner
            };
        }

        public string FullPath { get; private set; }
        public SvnStatus LocalContentStatus { get; private set; }
        public SvnStatus LocalPropertyStatus { get; private set; }
        public bool IsRemoteUpdated { get; private set; }
        public bool Wedged { get; private set; }
        public SvnConflictData TreeConflict { get; private set; }
        public Uri Uri { get; private set; }
        public SvnWorkingCopyInfo WorkingCopyInfo { get; private set; }
    }

    /// <summary>One entry of "svn log --xml".</summary>
    public class SvnLogEventArgs : EventArgs
    {
        internal SvnLogEventArgs(XElement e)
        {
            Revision = (long)e.Attribute("revision");
            Author = (string)e.Element("author");
            LogMessage = (string)e.Element("msg");
            Time = (DateTime)e.Element("date");
        }

        public long Revision { get; private set; }
        public string Author { get; private set; }
        public string LogMessage { get; private set; }
        public DateTime Time { get; private set; }
    }
}
