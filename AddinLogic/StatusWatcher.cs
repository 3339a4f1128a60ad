using System;
using System.Collections.Generic;

using Utils;

namespace Addin.Logic
{
    /// <summary>
    /// Collects the notifications of an SVN operation in an operation log
    /// and records whether any changes or errors were reported.
    /// The collected result can be retrieved by GetReport.
    /// 
    /// Create a new instance of this class for each SVN command. Don't use the same instance for more than one command. 
    /// </summary>
    public class StatusWatcher : IStatusWatcher
    {
        private readonly List<OperationLogEntry> oplog = new List<OperationLogEntry>();

        private bool hasErrors;
        private bool hasChanges;

        /// <summary>
        /// Every notification is logged, whatever its status, before it is classified.
        /// </summary>
        public void Notify(NotificationArgs args)
        {
            oplog.Add(new OperationLogEntry(args.Status, args.FileName));

            // One report can have both changes and errors set; the flags only ever go from false
            // to true.
            switch (args.Status)
            {
                case OperationStatus.Unversioned:
                case OperationStatus.Added:
                case OperationStatus.Deleted:
                case OperationStatus.Modified:
                case OperationStatus.Reverted:
                case OperationStatus.Imported:
                case OperationStatus.Committed:
                case OperationStatus.Updated:
                case OperationStatus.Copied:
                case OperationStatus.PropertyChanged:
                case OperationStatus.Restored:
                    this.hasChanges = true;
                    break;

                case OperationStatus.NotVersioned:
                case OperationStatus.ErrorConflicted:
                case OperationStatus.ErrorUndefined:
                case OperationStatus.Skipped:
                case OperationStatus.Locked:
                case OperationStatus.Missing:
                case OperationStatus.TreeConflict:
                case OperationStatus.ErrorLockingFailed:
                case OperationStatus.ErrorRevertFailed:
                case OperationStatus.ErrorAlreadyExists:
                case OperationStatus.ExternalFailed:
                    this.hasErrors = true;
                    break;

                // These statuses are logged but affect neither flag.
                case OperationStatus.Undefined:
                case OperationStatus.External:
                case OperationStatus.Ignored:
                case OperationStatus.Unchanged:
                case OperationStatus.ErrorObstructed:
                case OperationStatus.Replaced:
                case OperationStatus.Resolved:
                case OperationStatus.UpdateStarted:
                case OperationStatus.Unknown:
                    break;

                default:
                    // A status not listed here throws, so a new enum value must be placed in one
                    // of the groups.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The report is given the live log list, so later notifications also show up in it.
        /// </summary>
        public StatusReport GetReport(string executionPath)
        {
            return new StatusReport(hasErrors, hasChanges, oplog, executionPath);
        }
    }
}
