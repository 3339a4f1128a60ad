/*
 * Runs Subversion operations through SharpSvn for the ISvnClient interface: checkout, locking,
 * update, revert, cleanup, status and info, properties, log, export, add and commit. Most public
 * methods follow the same path. They normalize the path with FileSystemHelper.NormalizePath, open
 * a fresh client from CreateClient, hook the library's Cancel and Notify events to the caller's
 * delegates, make one SharpSvn call, and dispose the client. Every failure goes to
 * SvnExceptionPolicy.Process, which either has the exception rethrown or lets the method return a
 * fallback such as null, an empty list or nothing. Commit may first repair an added directory
 * through a status scan, and GetInfo merges working-copy info with the private CheckStatus result.
 * The only state shared between calls is the two fields set by the constructors.
 */
using System.IO;
using Core.Exceptions;
using Utils;
using Utils.FileSystem;
using Utils.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using SharpSvn;
using SharpSvn.UI;

namespace Core
{
    public class LibSvnClient : ISvnClient
    {
        #region Fields (2)

        /// <summary>
        /// Used only when no credential was supplied. It is passed to SvnUI.Bind as the owner of
        /// any dialogs the library shows. It stays null when the credential constructor is used.
        /// </summary>
        private readonly System.Windows.Forms.IWin32Window documentWindowOwner;
        /// <summary>
        /// Set only by the credential constructor. A non-null value makes CreateClient skip the UI
        /// binding and authenticate with this credential.
        /// </summary>
        private NetworkCredential credential;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// Interactive mode. The credential stays null, so every client created later is bound to
        /// SharpSvn's UI with this window as owner.
        /// </summary>
        public LibSvnClient(System.Windows.Forms.IWin32Window documentWindowOwner)
        {
            this.documentWindowOwner = documentWindowOwner;
        }

        /// <summary>
        /// Non-interactive mode. The window owner stays null and SvnUI.Bind is never reached,
        /// because CreateClient takes the credential branch.
        /// </summary>
        public LibSvnClient(NetworkCredential credential)
        {
            this.credential = credential;
        }
        #endregion Constructors

        #region Methods (21)

        /// <summary>
        /// Returns a new client for each operation. The caller owns it and disposes it with a using
        /// block, so no client or its settings carry over between calls.
        /// </summary>
        private SvnClient CreateClient()
        {
            var client = new SvnClient();
            if (credential != null)
            {
                // Clears the configured authentication handlers before setting the default
                // credentials, so the supplied credential is the one offered to the server.
                client.Authentication.Clear();
                client.Authentication.DefaultCredentials = credential;
            }
            else
            {
                // Attaches SharpSvn's dialog handlers so that prompts for login or certificates
                // appear over the given window.
                SvnUI.Bind(client, documentWindowOwner);
            }
            return client;
        }

        /// <summary>
        /// Uses SvnRepositoryClient directly instead of CreateClient, so neither the credential nor
        /// the UI binding applies here. If the policy swallows an error, the caller gets no sign
        /// that creation failed.
        /// </summary>
        public void CreateRepository(string uripath)
        {
            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            try
            {
                using (var client = new SvnRepositoryClient())
                {
                    client.CreateRepository(changedUriPath);
                }
            }
            catch (Exception ex)
            {
                // A true result rethrows with the bare throw, which keeps the original stack
                // trace. A false result swallows the error and the method returns normally.
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Only the working-copy directory is normalized. The repository address is wrapped as
        /// given in an SvnUriTarget.
        /// </summary>
        public void Checkout(string repositoryUri, string workingCopyDirectoryUriPath)
        {
            string changedWorkingCopyDirectoryUriPath = Utils.FileSystem.FileSystemHelper.NormalizePath(workingCopyDirectoryUriPath);
            try
            {
                using (var client = CreateClient())
                {
                    client.CheckOut(new SvnUriTarget(repositoryUri), changedWorkingCopyDirectoryUriPath);
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Cancellation state lives in the local wasCancelled, which the Cancel handler captures.
        /// The out parameter is then assigned on every non-throwing exit: after the client is
        /// disposed, or in the catch when the error is swallowed.
        /// </summary>
        public void GetLock(string uripath, bool steal, string comment, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            try
            {
                using (var client = CreateClient())
                {
                    var lockArgs = new SvnLockArgs
                        {
                            StealLock = steal,
                            Comment = comment
                        };
                    // SharpSvn raises Cancel repeatedly while it works. Each time, the caller's
                    // delegate is polled and the answer both stops the operation and is recorded.
                    // For example, polls returning false, false, true stop the lock, and cancelled
                    // comes back true.
                    lockArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    // Every notification goes through CallFiltered. The delegate is invoked
                    // directly there, so notification must not be null whenever an event passes
                    // the filter.
                    lockArgs.Notify += (sender, e) => CallFiltered(notification, e);
                    client.Lock(changedUriPath, lockArgs);
                }
                cancelled = wasCancelled;
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                // An out parameter must be assigned before a normal return, so the swallowed-error
                // path reports whatever the last cancel poll recorded.
                cancelled = wasCancelled;
            }
        }

        /// <summary>
        /// Same pattern as GetLock. BreakLock asks the library to remove the lock even if this
        /// working copy does not own it.
        /// </summary>
        public void ReleaseLock(string uripath, bool breakLock, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            try
            {
                using (var client = CreateClient())
                {
                    var unlockArgs = new SvnUnlockArgs
                        {
                            BreakLock = breakLock
                        };
                    unlockArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    unlockArgs.Notify += (sender, e) => CallFiltered(notification, e);
                    client.Unlock(changedUriPath, unlockArgs);
                }
                cancelled = wasCancelled;
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
            }
        }

        /// <summary>
        /// Updates the path and everything below it (infinite depth) and returns the new revision
        /// as text. A null result raises SvnToolException inside the try, so it reaches the same
        /// policy check as library errors. A swallowed error returns null.
        /// </summary>
        public string Update(string uripath, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            try
            {
                using (var client = CreateClient())
                {
                    var updateArgs = new SvnUpdateArgs { Depth = SvnDepth.Infinity };
                    updateArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    updateArgs.Notify += (sender, e) => CallFiltered(notification, e);
                    SvnUpdateResult result;
                    client.Update(new[] { changedUriPath }, updateArgs, out result);
                    if (result == null)
                    {
                        throw new SvnToolException("Cannot update file " + changedUriPath + ".");
                    }
                    cancelled = wasCancelled;
                    // The revision number is formatted as plain digits, for example revision 42
                    // becomes "42".
                    return result.Revision.ToString();
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
                return null;
            }
        }

        /// <summary>
        /// Subscribes only to Cancel, so the caller gets no notifications.
        /// CheckDirStatusAndRevertMissingFilesIfDirMarkToAdd also calls this for each missing
        /// child, passing its own cancel delegate through.
        /// </summary>
        public void Revert(string uripath, IsCancellingDelegate cancelling, out bool cancelled)
        {
            bool wasCancelled = false;
            string changedUriPath = FileSystemHelper.NormalizePath(uripath);

            try
            {
                using (var client = CreateClient())
                {
                    var revertArgs = new SvnRevertArgs();
                    revertArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    client.Revert(changedUriPath, revertArgs);
                }
                cancelled = wasCancelled;
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
            }
        }

        /// <summary>
        /// Clears the conflict marker on the path with a single call, with no cancel or
        /// notification hooks.
        /// </summary>
        public void MarkAsResolved(string uripath)
        {
            string changedUriPath = FileSystemHelper.NormalizePath(uripath);

            try
            {
                using (var client = CreateClient())
                {
                    client.Resolved(changedUriPath);
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs working-copy cleanup on a directory, with the same cancel and notification wiring
        /// as the other long operations.
        /// </summary>
        public void Cleanup(string uridir, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uridir);
            try
            {
                using (var client = CreateClient())
                {
                    var cleanupArgs = new SvnCleanUpArgs();
                    cleanupArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    cleanupArgs.Notify += (sender, e) => CallFiltered(notification, e);
                    client.CleanUp(changedUriPath, cleanupArgs);
                }
                cancelled = wasCancelled;
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
            }
        }

        /// <summary>
        /// Used by GetInfo. Reads only the first status entry and copies its fields into a new
        /// SvnStatusResult through StatusHelper. Two specific library errors mean the item is not
        /// under version control, and these are returned as an IsNotVersioned result instead of
        /// being treated as failures. Any other swallowed error returns null, which GetInfo passes
        /// on as null.
        /// </summary>
        private SvnStatusResult CheckStatus(string uripath, bool isRemote, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            var result = new SvnStatusResult();
            try
            {
                using (var client = CreateClient())
                {
                    var statusArgs = new SvnStatusArgs();
                    statusArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    statusArgs.Notify += (sender, e) => CallFiltered(notification, e);

                    if (isRemote)
                    {
                        // Remote status makes the library contact the repository, which is what
                        // allows IsRemoteUpdated to be filled below.
                        statusArgs.RetrieveRemoteStatus = true;
                    }

                    Collection<SvnStatusEventArgs> statuses;
                    client.GetStatus(changedUriPath, statusArgs, out statuses);

                    // An empty status list leaves the result at its defaults, with IsRemoteUpdated
                    // explicitly false.
                    if (statuses.Count == 0)
                    {
                        result.IsRemoteUpdated = false;
                    }
                    else
                    {
                        // StatusHelper writes into the result through a ref parameter, so the
                        // fields set above it are kept unless the helper changes them.
                        var helper = new StatusHelper(statuses[0]);
                        helper.UpdateStatus(ref result);
                        if (isRemote)
                        {
                            // Copied only for a remote query. Without remote status the library
                            // never fetched this value.
                            result.IsRemoteUpdated = statuses[0].IsRemoteUpdated;
                        }
                    }
                }
                cancelled = wasCancelled;
                return result;
            }
            catch (SvnInvalidNodeKindException svnError)
            {
                Logger.WriteException(LogSource.SvnTools, svnError);
                // For an unversioned resource the error is logged and turned into a normal answer
                // instead of being sent to the policy.
                if (svnError.SvnErrorCode == SvnErrorCode.SVN_ERR_UNVERSIONED_RESOURCE)
                {
                    result.IsNotVersioned = true;
                    cancelled = wasCancelled;
                    return result;
                }
                else
                {
                    if (SvnExceptionPolicy.Process(svnError))
                    {
                        throw;
                    }
                    cancelled = wasCancelled;
                    return null;
                }
            }
            catch (SvnEntryException svnError)
            {
                Logger.WriteException(LogSource.SvnTools, svnError);
                // A missing entry is treated the same way: the item is reported as not versioned.
                if (svnError.SvnErrorCode == SvnErrorCode.SVN_ERR_ENTRY_NOT_FOUND)
                {
                    result.IsNotVersioned = true;
                    cancelled = wasCancelled;
                    return result;
                }
                else
                {
                    if (SvnExceptionPolicy.Process(svnError))
                    {
                        throw;
                    }
                    cancelled = wasCancelled;
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
                return null;
            }
        }

        /// <summary>
        /// Called by Commit with a path that is already normalized. The first status entry is taken
        /// as the directory itself. When that entry is scheduled for addition, every later entry
        /// whose content is Missing is reverted, so the commit does not fail on files that were
        /// added and then deleted from disk.
        /// </summary>
        private bool CheckDirStatusAndRevertMissingFilesIfDirMarkToAdd(string normalizedPath, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            try
            {
                using (var client = CreateClient())
                {
                    var statusArgs = new SvnStatusArgs();
                    statusArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    statusArgs.Notify += (sender, e) => CallFiltered(notification, e);

                    Collection<SvnStatusEventArgs> statuses;
                    client.GetStatus(normalizedPath, statusArgs, out statuses);
                    if (statuses.Count > 0 && statuses[0].LocalContentStatus == SvnStatus.Added)
                    {
                        // The loop starts at 1 to skip the directory's own entry.
                        for (int i = 1; i < statuses.Count; i++)
                        {
                            SvnStatusEventArgs status = statuses[i];
                            if (status.LocalContentStatus == SvnStatus.Missing)
                            {
                                // Each revert opens its own client while this one is still open.
                                // Revert overwrites cancelled, so the result is folded into
                                // wasCancelled with OR. Reverts reporting false, true, false leave
                                // wasCancelled true.
                                Revert(status.FullPath, cancelling, out cancelled);
                                wasCancelled |= cancelled;
                            }
                        }
                    }
                    cancelled = wasCancelled;
                    // Returns true so the commit goes ahead, unless the scan or a revert was
                    // cancelled. It returns false also when the policy swallows an error, and
                    // then Commit stops without committing.
                    return !wasCancelled;
                }
            }
            catch (Exception x)
            {
                if (SvnExceptionPolicy.Process(x))
                {
                    throw;
                }
            }
            // Reached only when the policy swallowed an error. Returning false makes Commit stop.
            cancelled = wasCancelled;
            return false;
        }

        /// <summary>
        /// Drops events that SvnNotifyHelper.FilterOut flags and passes every other event to the
        /// caller in SvnNotifyHelper's translated form.
        /// </summary>
        private void CallFiltered(NotificationDelegate notification, SvnNotifyEventArgs args)
        {
            if (SvnNotifyHelper.FilterOut(args))
            {
                return;
            }
            notification.Invoke(SvnNotifyHelper.Translate(args));
        }

        /// <summary>
        /// Sets a text property on the working-copy path. The change reaches the repository only
        /// with a later commit.
        /// </summary>
        public void SetPropertyValue(string uripath, string propertyName, string propertyValue)
        {
            string changedUriPath = FileSystemHelper.NormalizePath(uripath);

            try
            {
                using (var client = CreateClient())
                {
                    client.SetProperty(changedUriPath, propertyName, propertyValue);
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the property first and deletes it only when TryGetProperty returns true, so an
        /// absent property does not cause a library error.
        /// </summary>
        public void DeletePropertyIfExists(string uripath, string propertyName)
        {
            string changedUriPath = FileSystemHelper.NormalizePath(uripath);

            try
            {
                using (var client = CreateClient())
                {
                    string propertyValue;
                    if (client.TryGetProperty(new SvnPathTarget(changedUriPath), propertyName, out propertyValue))
                    {
                        client.DeleteProperty(changedUriPath, propertyName);
                    }
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns at most revisionCount entries, each mapped to the program's own SvnLogEntry. If
        /// the policy swallows an error, the method returns the list built so far, which is empty
        /// when GetLog itself failed.
        /// </summary>
        public List<SvnLogEntry> Log(string uripath, int revisionCount, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            List<SvnLogEntry> entries = new List<SvnLogEntry>();
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            try
            {
                using (var client = CreateClient())
                {
                    var logArgs = new SvnLogArgs { Limit = revisionCount };
                    logArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    logArgs.Notify += (sender, e) => CallFiltered(notification, e);

                    Collection<SvnLogEventArgs> logs;
                    client.GetLog(changedUriPath, logArgs, out logs);

                    // Assigned before the mapping loop. The loop only copies fields and does not
                    // consult the cancel state.
                    cancelled = wasCancelled;
                    foreach (SvnLogEventArgs log in logs)
                    {
                        var logEntry = new SvnLogEntry
                        {
                            Author = log.Author,
                            Message = log.LogMessage,
                            Revision = log.Revision,
                            Date = log.Time
                        };
                        entries.Add(logEntry);
                    }
                }
                return entries;
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
                return entries;
            }
        }

        /// <summary>
        /// Exports one revision of a working-copy item to a new location and returns the path
        /// written. Overwrite lets an existing file at the target be replaced. A swallowed error
        /// returns null.
        /// </summary>
        public string Export(string localPath, string toPathPrefix, long revision, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            string normalized = FileSystemHelper.NormalizePath(localPath);
            string exportedTo;
            bool wasCancelled = false;

            try
            {
                using (var client = CreateClient())
                {
                    // The destination is plain string concatenation, so toPathPrefix must already
                    // end with a separator. For example, the prefix "C:\\out\\" and the path
                    // "...\\doc.txt" give "C:\\out\\doc.txt".
                    exportedTo = toPathPrefix + Path.GetFileName(normalized);
                    var exportArgs = new SvnExportArgs
                        {
                            Overwrite = true,
                            Revision = revision
                        };
                    exportArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    exportArgs.Notify += (sender, e) => CallFiltered(notification, e);

                    SvnUpdateResult exportResult;
                    // The source is the given revision of the working-copy path.
                    client.Export(new SvnPathTarget(normalized, revision), exportedTo, exportArgs, out exportResult);
                }
                cancelled = wasCancelled;
                return exportedTo;
            }
            catch (IOException ioError)
            {
                Logger.WriteException(LogSource.SvnTools, ioError);
                throw new SvnToolException(ioError.Message, SvnToolResult.ExportErrorFileAccessDenied);
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
                return null;
            }
        }

        /// <summary>
        /// Reads the property into the out value. If the policy swallows an error, the value is set
        /// to null, and the caller cannot tell this apart from other null results.
        /// </summary>
        public void GetPropertyValue(string uripath, string propertyName, out string propertyValue)
        {
            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            try
            {
                using (var client = CreateClient())
                {
                    client.GetProperty(new SvnPathTarget(changedUriPath), propertyName, out propertyValue);
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                propertyValue = null;
            }
        }

        /// <summary>
        /// AddParents also schedules any unversioned parent folders, so a file deep in a new folder
        /// can be added in one call. Force is false, so the library is not asked to ignore items
        /// that are already versioned. A false return from Add raises SvnToolException inside the
        /// try, so it passes through the policy like a library error.
        /// </summary>
        public void AddToSvn(string uripath, IsCancellingDelegate cancelling, out bool cancelled)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            try
            {
                using (var client = CreateClient())
                {
                    var args = new SvnAddArgs
                        {
                            AddParents = true,
                            Force = false
                        };
                    args.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    if (!client.Add(changedUriPath, args))
                    {
                        throw new SvnToolException("Cannot add file " + changedUriPath + " into the repository.");
                    }
                }
                cancelled = wasCancelled;
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
            }
        }

        /// <summary>
        /// Commits the path with the given message and keeps any locks held after the commit. For a
        /// directory, the missing-children check runs first. If it reports false, the method
        /// returns at once, with cancelled already set by that check.
        /// </summary>
        public void Commit(string uripath, string comments, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);

            // The pre-step applies only to directories. A file goes straight to the commit.
            if (Directory.Exists(changedUriPath))
            {
                if (!CheckDirStatusAndRevertMissingFilesIfDirMarkToAdd(changedUriPath, cancelling, out cancelled, notification))
                {
                    return;
                }
            }

            try
            {
                using (var client = CreateClient())
                {
                    var commitArgs = new SvnCommitArgs
                        {
                            LogMessage = comments,
                            KeepLocks = true
                        };
                    commitArgs.Notify += (sender, e) => CallFiltered(notification, e);
                    commitArgs.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };

                    SvnCommitResult result;
                    client.Commit(changedUriPath, commitArgs, out result);
                    if (result == null)
                    {
                        // A null commit result is turned into SvnToolException, which then passes
                        // through the same policy check below.
                        throw new SvnToolException("Cannot commit file " + changedUriPath + " into the repository.");
                    }
                }
                cancelled = wasCancelled;
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
            }
        }

        /// <summary>
        /// Queries with remote status and keeps only the IsRemoteUpdated flag. A null from GetInfo
        /// is passed on as null.
        /// </summary>
        public SvnRemoteInfoResult GetRemoteInfo(string uripath, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            var result = GetInfo(uripath, true, cancelling, out cancelled, notification);
            if (result == null)
            {
                return null;
            }
            return new SvnRemoteInfoResult { IsRemoteUpdated = result.IsRemoteUpdated };
        }

        /// <summary>
        /// Builds a full picture of one working-copy item. A path that is not under version control
        /// is reported as not versioned, together with whether its parent folder is. Otherwise the
        /// info call and CheckStatus are merged into one SvnInfoResult. Returns null when the info
        /// call yields nothing or when CheckStatus returns null.
        /// </summary>
        public SvnInfoResult GetInfo(string uripath, bool isRemote, IsCancellingDelegate cancelling, out bool cancelled, NotificationDelegate notification)
        {
            bool wasCancelled = false;

            string changedUriPath = FileSystemHelper.NormalizePath(uripath);
            SvnInfoResult result = new SvnInfoResult();
            try
            {
                using (var client = CreateClient())
                {
                    // The URI test runs on the raw argument, not the normalized one. A repository
                    // URI returns an empty result without contacting the server.
                    if (UriHelper.IsUri(uripath))
                    {
                        cancelled = false;
                        return new SvnInfoResult();
                    }

                    // A null URI means the path is not part of a working copy, which is a normal
                    // answer here and not an error.
                    var uri = client.GetUriFromWorkingCopy(changedUriPath);
                    if (uri == null)
                    {
                        result.IsNotVersioned = true;

                        // Path.GetDirectoryName returns null for a root path, so the parent lookup
                        // is skipped there and the parent counts as not under version control.
                        string parentFolder = Path.GetDirectoryName(changedUriPath);
                        Uri parentUri = null;
                        if (!String.IsNullOrEmpty(parentFolder))
                        {
                            parentUri = client.GetUriFromWorkingCopy(parentFolder);
                        }
                        result.IsParentFolderUnderSvn = parentUri != null;
                        cancelled = wasCancelled;
                        return result;
                    }

                    var target = new SvnPathTarget(changedUriPath);
                    var args = new SvnInfoArgs();
                    args.Cancel += (sender, e) =>
                    {
                        wasCancelled = cancelling();
                        e.Cancel = wasCancelled;
                    };
                    SvnInfoEventArgs eventArgs;
                    if (client.GetInfo(target, args, out eventArgs))
                    {
                        result.Uri = eventArgs.Uri.ToString();
                        result.ScheduledToAddToSvn = eventArgs.Schedule == SvnSchedule.Add;
                        // An item that is scheduled for addition but not yet committed is reported
                        // as not versioned as well.
                        result.IsNotVersioned = result.ScheduledToAddToSvn;
                        result.ConflictedMineFile = eventArgs.ConflictWork;
                        result.ConflictedOldFile = eventArgs.ConflictOld;
                        result.ConflictedNewFile = eventArgs.ConflictNew;
                        result.RepositoryRoot = eventArgs.RepositoryRoot.ToString();
                        result.Revision = eventArgs.Revision;
                        result.IsParentFolderUnderSvn = true;
                        // The flag is true whenever the info entry carries lock details.
                        result.IsDocumentLocked = eventArgs.Lock != null;

                        bool localCancelled;
                        // The status query gets a delegate that never cancels, and its own cancel
                        // flag is ignored, so only the info call's cancel state reaches the
                        // caller.
                        var statusResult = CheckStatus(changedUriPath, isRemote, () => false, out localCancelled, notification);
                        if (statusResult == null)
                        {
                            cancelled = wasCancelled;
                            return null;
                        }
                        result.IsConflicted = statusResult.IsConflicted;
                        result.IsTreeConflict = statusResult.IsTreeConflict;
                        result.IsModified = statusResult.IsModified;
                        result.PropertiesModified = statusResult.PropertiesModified;
                        // The status result replaces the conflict file names taken from the info
                        // entry above.
                        result.ConflictedMineFile = statusResult.ConflictedMineFile;
                        result.ConflictedOldFile = statusResult.ConflictedOldFile;
                        result.ConflictedNewFile = statusResult.ConflictedNewFile;
                        result.IsRemoteUpdated = statusResult.IsRemoteUpdated;
                        result.IsWorkingCopyLocked = statusResult.IsWorkingCopyLocked;
                        result.IsFileLocked = statusResult.IsFileLocked;
                        result.LockOwner = statusResult.LockOwner;

                        cancelled = wasCancelled;
                        return result;
                    }
                }
                // Reached when the library's GetInfo returned false, so there is no information to
                // report.
                cancelled = wasCancelled;
                return null;
            }
            catch (SvnInvalidNodeKindException svnError)
            {
                Logger.WriteException(LogSource.SvnTools, svnError);
                if (svnError.SvnErrorCode == SvnErrorCode.SVN_ERR_UNVERSIONED_RESOURCE)
                {
                    result.IsNotVersioned = true;
                    cancelled = wasCancelled;
                    return result;
                }
                else
                {
                    if (SvnExceptionPolicy.Process(svnError))
                    {
                        throw;
                    }
                    cancelled = wasCancelled;
                    return null;
                }
            }
            catch (SvnEntryException svnError)
            {
                Logger.WriteException(LogSource.SvnTools, svnError);
                if (svnError.SvnErrorCode == SvnErrorCode.SVN_ERR_ENTRY_NOT_FOUND)
                {
                    result.IsNotVersioned = true;
                    cancelled = wasCancelled;
                    return result;
                }
                else
                {
                    if (SvnExceptionPolicy.Process(svnError))
                    {
                        throw;
                    }
                    cancelled = wasCancelled;
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (SvnExceptionPolicy.Process(ex))
                {
                    throw;
                }
                cancelled = wasCancelled;
                return null;
            }
        }
        #endregion Methods
    }
}
