/*
 * Lists the failure codes of Subversion operations. Unknown is zero and therefore the default
 * value. Every member has an explicit number, so adding a member does not shift the values of the
 * others.
 */
namespace Core.Exceptions
{
    /// <summary>
    /// Contains codes for possible exceptions, that can occur working with SolbeRa.Core.SvnTools. 
    /// </summary>
    public enum SvnToolResult
    {
        Unknown = 0,
        Unexpected = 1,
        WorkingCopyLocked = 2,
        DocumentOutOfDate = 3,
        DocumentInConflict = 4,
        UserCancelledOperation = 5,
        AuthorizationFailed = 6,
        DocumentIsLocked = 7,
        CannotConnectToRepository = 8,
        ConnectionFailed = 9,
        SameDocumentAlreadyExistsInTheRepository = 10,
        LockError = 11,
        ExportErrorFileAccessDenied = 12,
        FileNotFound = 13,
        OutOfWorkingCopy = 14,
        FileLockedInWorkingCopy = 15,
        FileObstucted = 16,
        MissingLock = 17
    }
}
