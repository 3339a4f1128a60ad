/*
 * Logs an exception and translates SharpSvn errors into an SvnToolException carrying a
 * SvnToolResult category. Process logs first and returns at once for exceptions that are already
 * wrapped. It then tests an SvnException against a chain of type and error-code checks in a fixed
 * order, and throws on the first match. Any SvnException therefore ends in a throw, while other
 * exceptions return true.
 */
using System;
using SharpSvn;
using Utils.Logging;

namespace Core.Exceptions
{
    /// <summary>
    /// Implementation of exception policy for SvnExceptions.
    /// </summary>
    public static class SvnExceptionPolicy
    {
        /// <summary>
        /// Processes given SharpSvnException and handles notifications.
        /// </summary>
        /// <param name="exception">Exception to be processed.</param>
        /// <returns>True if specified SvnException has been processed as a result of a user's interaction,
        /// False - otherwise.</returns>
        public static bool Process(Exception exception)
        {
            // Logging comes before any test, so every input is logged, including already wrapped
            // ones and those rethrown below.
            Logger.WriteException(LogSource.Client, exception);
            // An exception already translated by this method returns true instead of being wrapped
            // a second time.
            if (exception as SvnToolException != null)
            {
                return true;
            }
            // The exact runtime type is compared with ==, so subclasses of the listed SharpSvn
            // types match only through their error code or the switch below.
            Type errorType = exception.GetType();
            var exceptionRef = exception as SvnException;
            if (exceptionRef != null)
            {
                // Most checks accept either the specific exception type or its error code, so a
                // plain SvnException carrying that code maps to the same result.
                if (errorType == typeof(SvnOperationCanceledException) || exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_CANCELLED)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.UserCancelledOperation);
                }
                if (errorType == typeof(SvnWorkingCopyLockException) || exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_WC_LOCKED)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.WorkingCopyLocked);
                }
                if (errorType == typeof(SvnFileSystemOutOfDateException) ||
                    exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_FS_OUT_OF_DATE)
                {
                    throw new SvnToolException(exceptionRef,SvnToolResult.DocumentOutOfDate);
                }
                if (errorType == typeof(SvnAuthorizationException) || exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_RA_NOT_AUTHORIZED)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.AuthorizationFailed);
                }
                // Order matters here: this type-and-code test must come before the type-only test
                // below, which would otherwise send every SvnFileSystemLockException to LockError
                // and never yield DocumentIsLocked.
                if (errorType == typeof(SvnFileSystemLockException) && exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_FS_PATH_ALREADY_LOCKED)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.DocumentIsLocked);
                }
                if (errorType == typeof(SvnFileSystemLockException))
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.LockError);
                }
                // SvnRepositoryIOException with a different code can still reach
                // CannotConnectToRepository further down, and any other code falls through to the
                // switch.
                if (errorType == typeof(SvnRepositoryIOException) && exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_RA_NOT_LOCKED)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.LockError);
                }
                if (errorType == typeof(SvnClientNoVersionedParentException) || exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_CLIENT_NO_VERSIONED_PARENT)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.OutOfWorkingCopy);
                }
                if (errorType == typeof(SvnObstructedUpdateException) || exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_WC_OBSTRUCTED_UPDATE)
                {
                    throw new SvnToolException(exceptionRef,SvnToolResult.FileObstucted);
                }
                if (errorType == typeof(SvnWorkingCopyException) && exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_WC_BAD_ADM_LOG)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.FileLockedInWorkingCopy);
                }
                if (errorType == typeof(SvnClientMissingLockTokenException) || exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_CLIENT_MISSING_LOCK_TOKEN)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.MissingLock);
                }
                if (errorType == typeof(SvnRepositoryIOException) && exceptionRef.SvnErrorCode == SvnErrorCode.SVN_ERR_RA_DAV_REQUEST_FAILED)
                {
                    throw new SvnToolException(exceptionRef, SvnToolResult.CannotConnectToRepository);
                }
                // This switch is reached only when no earlier test matched, and it compares the
                // raw numeric error code, so listed codes map regardless of exception type.
                switch ((int)exceptionRef.SvnErrorCode)
                {
                    case 730061:
                    {
                        throw new SvnToolException(exceptionRef, SvnToolResult.ConnectionFailed);
                    }

                    case 160028:
                    {
                        throw new SvnToolException(exceptionRef, SvnToolResult.DocumentOutOfDate);
                    }

                    case 155015:
                    {
                        throw new SvnToolException(exceptionRef, SvnToolResult.DocumentInConflict);
                    }

                    case 150002:
                    {
                        throw new SvnToolException(exceptionRef, SvnToolResult.SameDocumentAlreadyExistsInTheRepository);//svn: E150002: '...' already exists
                    }

                    default:
                    {
                        // Because the default case throws, no SvnException ever reaches the final
                        // return; unlisted codes become Unexpected.
                        throw new SvnToolException(exceptionRef, SvnToolResult.Unexpected);
                    }
                }
            }
            // Only exceptions that are neither SvnToolException nor SvnException reach here; they
            // are logged and reported as processed without being rethrown.
            return true;
        }
    }
}
