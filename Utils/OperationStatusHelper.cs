/*
 * Maps each OperationStatus value to its display text. Failure-like statuses end with "!", and any
 * value not listed throws.
 */
using System;

namespace Utils
{
    public class OperationStatusHelper
    {
        /// <summary>
        /// Two cases differ from the rest: Unknown gives "N/a" and Undefined gives null, so callers
        /// must handle a null result. Resolved reads "Conflict Resolved" rather than just its name.
        /// </summary>
        public static string GetStatusString(OperationStatus status)
        {
            switch (status)
            {
                case OperationStatus.Unknown: return "N/a";
                case OperationStatus.Undefined: return null;

                case OperationStatus.Updated: return "Updated";
                case OperationStatus.Skipped: return "Skipped";
                case OperationStatus.Resolved: return "Conflict Resolved";
                case OperationStatus.Reverted: return "Reverted";
                case OperationStatus.Restored: return "Restored";
                case OperationStatus.Replaced: return "Replaced";
                case OperationStatus.Deleted: return "Deleted";
                case OperationStatus.Added: return "Added";
                case OperationStatus.PropertyChanged: return "Property Changed";
                case OperationStatus.Modified: return "Modified";
                case OperationStatus.Copied: return "Copied";
                case OperationStatus.UpdateStarted: return "Update Started";
                case OperationStatus.Unversioned: return "Unversioned";
                case OperationStatus.Imported: return "Imported";
                case OperationStatus.Committed: return "Committed";
                case OperationStatus.External: return "External";
                case OperationStatus.Ignored: return "Ignored";
                case OperationStatus.Unchanged: return "Unchanged";
                    
                // These statuses report failures or problems. The trailing "!" in their texts sets
                // them apart from the plain results above.
                case OperationStatus.ErrorConflicted: return "Conflicted!";
                case OperationStatus.ErrorObstructed: return "Obstructed!";
                case OperationStatus.ErrorLockingFailed: return "Locking Failed!";
                case OperationStatus.ErrorRevertFailed: return "Revert Failed!";
                case OperationStatus.ErrorAlreadyExists: return "Already Exists!";
                case OperationStatus.ErrorUndefined: return "Error!";
                case OperationStatus.TreeConflict: return "Tree Conflict!";
                case OperationStatus.ExternalFailed: return "External Failed!";
                case OperationStatus.NotVersioned: return "Not Versioned!";
                case OperationStatus.Locked: return "Locked!";
                case OperationStatus.Missing: return "Missing!";

                default:
                    // A member added to OperationStatus without a case here throws
                    // ArgumentOutOfRangeException at run time, so every new member needs a
                    // matching case.
                    throw new ArgumentOutOfRangeException("status");
            }
        }
    }
}
