/*
 * Converts SharpSvn notification callbacks into the program's own OperationStatus values and
 * NotificationArgs, and decides which callbacks are too routine to pass up. The action overload of
 * Translate holds the whole mapping, and the event overload pairs its result with the notified
 * path. FilterOut works independently of Translate, so a caller that wants filtering has to check
 * it separately.
 */
using System;
using Utils;
using SharpSvn;
using SvnOperationStatus = Utils.OperationStatus;

namespace Core
{
    /// <summary>
    /// Translates Notify Individual callback to corresponding unified OperationStatus enumeration
    /// </summary>
    public class SvnNotifyHelper
    {
        /// <summary>
        /// Converts SvnNotifyAction to unified OperationStatus enumeration 
        /// </summary>
        public static SvnOperationStatus Translate(SvnNotifyAction action)
        {
            // Actions that differ only in the operation that raised them collapse to one status,
            // so a removed file reads Deleted whether it came from a plain delete, an update or a
            // commit.
            switch (action)
            {
                case SvnNotifyAction.CommitReplaced:
                case SvnNotifyAction.UpdateReplace:
                    return SvnOperationStatus.Replaced;
                case SvnNotifyAction.Delete:
                case SvnNotifyAction.UpdateDelete:
                case SvnNotifyAction.CommitDeleted:
                    return SvnOperationStatus.Deleted;
                case SvnNotifyAction.UpdateUpdate:
                    return SvnOperationStatus.Updated;
                case SvnNotifyAction.Add:
                case SvnNotifyAction.UpdateAdd:
                case SvnNotifyAction.CommitAdded:
                    return SvnOperationStatus.Added;
                // Only commits map to Modified, because a content change during an update maps to
                // Updated instead.
                case SvnNotifyAction.CommitModified:
                    return SvnOperationStatus.Modified;
                case SvnNotifyAction.Copy:
                    return SvnOperationStatus.Copied;
                case SvnNotifyAction.PropertyAdded:
                case SvnNotifyAction.PropertyModified:
                case SvnNotifyAction.PropertyDeleted:
                case SvnNotifyAction.PropertyDeletedNonExistent:
                    return SvnOperationStatus.PropertyChanged;
                case SvnNotifyAction.Skip:
                    return SvnOperationStatus.Skipped;
                case SvnNotifyAction.Resolved:
                    return SvnOperationStatus.Resolved;
                case SvnNotifyAction.Revert:
                    return SvnOperationStatus.Reverted;
                case SvnNotifyAction.Restore:
                    return SvnOperationStatus.Restored;
                case SvnNotifyAction.TreeConflict:
                    return SvnOperationStatus.TreeConflict;
                // UpdateStarted gets its own status, while UpdateCompleted falls into Unknown
                // below.
                case SvnNotifyAction.UpdateStarted:
                    return SvnOperationStatus.UpdateStarted;
                // Lock and unlock failures share one error status, so the result alone cannot tell
                // which of the two failed.
                case SvnNotifyAction.LockFailedLock:
                case SvnNotifyAction.LockFailedUnlock:
                    return SvnOperationStatus.ErrorLockingFailed;
                case SvnNotifyAction.RevertFailed:
                    return SvnOperationStatus.ErrorRevertFailed;
                case SvnNotifyAction.Exists:
                    return SvnOperationStatus.ErrorAlreadyExists;
                case SvnNotifyAction.ExternalFailed:
                    return SvnOperationStatus.ExternalFailed;
                // These actions are named explicitly but return the same Unknown as the default
                // branch. They cover completion, merge-begin, changelist, successful lock and
                // revision-property events.
                case SvnNotifyAction.UpdateCompleted:
                case SvnNotifyAction.UpdateExternal:
                case SvnNotifyAction.StatusCompleted:
                case SvnNotifyAction.StatusExternal:
                case SvnNotifyAction.CommitSendData:
                case SvnNotifyAction.BlameRevision:
                case SvnNotifyAction.LockLocked:
                case SvnNotifyAction.LockUnlocked:
                case SvnNotifyAction.ChangeListSet:
                case SvnNotifyAction.ChangeListClear:
                case SvnNotifyAction.ChangeListMoved:
                case SvnNotifyAction.MergeBegin:
                case SvnNotifyAction.MergeBeginForeign:
                case SvnNotifyAction.RevisionPropertySet:
                case SvnNotifyAction.RevisionPropertyDeleted:
                case SvnNotifyAction.MergeCompleted:
                    return SvnOperationStatus.Unknown;
                // Any other action, such as a committed copy or a skipped obstruction, is reported
                // as Unknown too.
                default:
                    return SvnOperationStatus.Unknown;
            }
        }

        /// <summary>
        /// Converts SvnNotifyEventArgs to unified NotificationArgs object
        /// </summary>
        public static NotificationArgs Translate(SvnNotifyEventArgs e)
        {
            // e.Action is an SvnNotifyAction, so this calls the enum overload rather than
            // recursing into itself.
            return new NotificationArgs(Translate(e.Action), e.Path);
        }

        /// <summary>
        /// Return True if notification must not be passed Up
        /// </summary>
        public static bool FilterOut(SvnNotifyEventArgs e)
        {
            // Only the property state is checked, not the content state. UpdateUpdate with
            // PropertyState Unchanged is dropped, while UpdateUpdate with PropertyState Changed
            // passes. Actions outside the four listed here, such as Add, are never filtered.
            if ((e.Action == SvnNotifyAction.UpdateUpdate ||
                e.Action == SvnNotifyAction.UpdateCompleted ||
                e.Action == SvnNotifyAction.StatusCompleted ||
                e.Action == SvnNotifyAction.MergeCompleted) &&
                (e.PropertyState == SvnNotifyState.None ||
                e.PropertyState == SvnNotifyState.Unknown ||
                e.PropertyState == SvnNotifyState.Unchanged))
                return true;
            else
                return false;
        }

    }
}
