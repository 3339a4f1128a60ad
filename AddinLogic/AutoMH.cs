/*
 * Turns the result codes of automatic document commands into user-facing message text. A generic
 * entry point takes an operation and its result and converts the result to the Result enum of the
 * matching command. It then hands the value to a per-command overload. Each overload maps every
 * listed value to MH.GetMessage with the same operation, a status of MH.Res.Success or
 * MH.Res.CannotPerform, and usually a detail sentence. A separate overload maps the shared
 * SvnToolResult codes for whatever operation the caller names, and adds the exception text for
 * unexpected failures. Values without a case throw instead of returning a message, and no state is
 * kept between calls, so calls may come in any order.
 */
using System;
using Addin.Resources;
using Addin.Logic.Automata;
using Utils;
using Utils.Exceptions;
using Core.Exceptions;

namespace Addin.Logic
{
    /// <summary>
    /// Report to the user the result of automatic commands execution
    /// </summary>
    public static class AutoMH
    {
        #region Session messages

        /// <summary>
        /// Entry point for callers that only know the result as TResult. The operation picks which
        /// command's Result enum the value is converted to. The cast then makes overload resolution
        /// choose the non-generic overload for that enum, because an exact parameter type is
        /// preferred over this generic method. The value must already be of that enum type.
        /// Convert.ChangeType returns an enum of the requested type unchanged, but a different
        /// enum, a plain integer or null makes it throw InvalidCastException before any message is
        /// built.
        /// </summary>
        public static string GetMessage<TResult>(MH.Op operation, TResult result)
        {
            // Example: GetMessage(MH.Op.Commit, CommitAuto.Result.Success) converts the boxed
            // value back to CommitAuto.Result and reaches the CommitAuto overload. That overload
            // returns MH.GetMessage(MH.Op.Commit, MH.Res.Success). Pairing an operation with
            // another command's result, such as MH.Op.Update with a CommitAuto value, fails in the
            // conversion instead.
            switch (operation)
            {
                case MH.Op.CopyLink:
                    // The explicit cast is what selects the overload. Without it, the object
                    // returned by Convert.ChangeType would not match any of the enum-typed
                    // overloads.
                    return GetMessage((CopyLinkAuto.Result) Convert.ChangeType(result, typeof (CopyLinkAuto.Result)));
                case MH.Op.ShowLog:
                    return GetMessage((ShowLogAuto.Result) Convert.ChangeType(result, typeof (ShowLogAuto.Result)));
                case MH.Op.Commit:
                    return GetMessage((CommitAuto.Result) Convert.ChangeType(result, typeof (CommitAuto.Result)));
                case MH.Op.Update:
                    return GetMessage((UpdateAuto.Result) Convert.ChangeType(result, typeof (UpdateAuto.Result)));
                case MH.Op.UpdateDocumentFolder:
                    return GetMessage((UpdateDocumentFolderAuto.Result) Convert.ChangeType(result, typeof (UpdateDocumentFolderAuto.Result)));
                case MH.Op.ResolveConflicts:
                    return GetMessage((ResolveConflictsAuto.Result) Convert.ChangeType(result, typeof(ResolveConflictsAuto.Result)));
                case MH.Op.Revert:
                    return GetMessage((RevertAuto.Result) Convert.ChangeType(result, typeof (RevertAuto.Result)));
                case MH.Op.Cleanup:
                    return GetMessage((CleanupAuto.Result) Convert.ChangeType(result, typeof (CleanupAuto.Result)));
                case MH.Op.GetLock:
                    return GetMessage((GetLockAuto.Result) Convert.ChangeType(result, typeof (GetLockAuto.Result)));
                case MH.Op.ReleaseLock:
                    return GetMessage((ReleaseLockAuto.Result) Convert.ChangeType(result, typeof (ReleaseLockAuto.Result)));
                case MH.Op.ToggleNeedsLock:
                    return GetMessage((ToggleNeedsLockAuto.Result) Convert.ChangeType(result, typeof (ToggleNeedsLockAuto.Result)));
                case MH.Op.StealLock:
                    return GetMessage((StealLockAuto.Result) Convert.ChangeType(result, typeof (StealLockAuto.Result)));
                // To support a new command, add a case here and an overload for its Result enum.
                // The case and its target type must name the same command, or the conversion above
                // throws.
                default:
                    // Any MH.Op value without a case lands here, so a caller never gets a message
                    // for an operation this class does not map.
                    throw new UnknownEnumValueException(operation);
            }
        }

        /// <summary>
        /// Private, so it is reachable only through the generic dispatcher with
        /// MH.Op.StealLock.
        /// </summary>
        private static string GetMessage(StealLockAuto.Result result)
        {
            switch (result)
            {
                // Success passes no detail text, like most plain success values in this class.
                case StealLockAuto.Result.Success:
                    return MH.GetMessage(MH.Op.StealLock, MH.Res.Success);
                case StealLockAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.StealLock, MH.Res.CannotPerform, "There is no open document available.");
                // ErrorNewDocNotUnderSvn and ErrorActiveDocNotUnderSvn show the user the same
                // text, and both point to Commit. Only the result code tells the two apart.
                case StealLockAuto.Result.ErrorNewDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.StealLock, MH.Res.CannotPerform,
                             "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case StealLockAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.StealLock, MH.Res.CannotPerform, "Document format is not supported.");
                case StealLockAuto.Result.ErrorActiveDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.StealLock, MH.Res.CannotPerform,
                             "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case StealLockAuto.Result.ErrorOperationCancelledByUser:
                    return MH.GetMessage(MH.Op.StealLock, MH.Res.CannotPerform, "Operation cancelled by user.");
                default:
                    // Unlike every other overload here, an unlisted value throws
                    // ArgumentOutOfRangeException naming "result", not UnknownEnumValueException.
                    // A caller that catches only one of these types will not catch the other from
                    // this path.
                    throw new ArgumentOutOfRangeException("result");
            }
        }

        /// <summary>
        /// Maps each UpdateAuto value to a message for MH.Op.Update. Only Success reports
        /// MH.Res.Success, and it carries no detail. Every error value reports CannotPerform with a
        /// sentence naming the cause and, where there is one, the command that removes it.
        /// </summary>
        public static string GetMessage(UpdateAuto.Result result)
        {
            switch (result)
            {
                case UpdateAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform, "Document format is not supported.");
                case UpdateAuto.Result.ErrorNewDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case UpdateAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform, "There is no open document available.");
                // Documents opened directly from a URL are rejected by every command in this
                // class, each with the same sentence.
                case UpdateAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform,
                                      "Working with documents opened by URLs is not supported.");
                case UpdateAuto.Result.ErrorActiveDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                // The remedy named is Cleanup. UpdateDocumentFolder and the SvnToolResult overload
                // give the same advice for a locked working copy.
                case UpdateAuto.Result.ErrorWorkingCopyIsLocked:
                    return MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform, "Working copy is locked. Please execute Cleanup command.");
                case UpdateAuto.Result.ErrorOperationCancelledByUser:
                    return MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform, "Operation cancelled by user.");
                // Reported as CannotPerform even though the edits were kept. The text tells the
                // user that the original document was closed and that its changes now sit in the
                // document that is open.
                case UpdateAuto.Result.ErrorUpdateCancelledChangesSavedToAnotherFile:
                    return
                        MH.GetMessage(MH.Op.Update, MH.Res.CannotPerform,
                                      "Update cancelled. Original document closed. Modifications of the original document were saved to the opened document.");
                case UpdateAuto.Result.Success:
                    return MH.GetMessage(MH.Op.Update, MH.Res.Success);
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Maps UpdateDocumentFolderAuto values to messages for MH.Op.UpdateDocumentFolder. This is
        /// the only overload with two success values. Both report MH.Res.Success, and their detail
        /// text tells the user whether anything in the working copy changed.
        /// </summary>
        public static string GetMessage(UpdateDocumentFolderAuto.Result result)
        {
            switch (result)
            {
                case UpdateDocumentFolderAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.CannotPerform, "Document format is not supported.");
                case UpdateDocumentFolderAuto.Result.ErrorNewDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case UpdateDocumentFolderAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.CannotPerform, "There is no open document available.");
                // This checks the folder, not just the document. The folder that holds the active
                // document must itself be versioned, and the text points to Commit as the way to
                // add it.
                case UpdateDocumentFolderAuto.Result.ErrorDocumentFolderNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.CannotPerform,
                                      "Document folder is not under Subversion control. To add the folder with current document under Subversion control please execute 'Commit' command." + @"To learn how to start versioning your documents with SolbeRa please visit http://www.docs.example/startusing.html");
                case UpdateDocumentFolderAuto.Result.ErrorWorkingCopyIsLocked:
                    return
                        MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.CannotPerform,
                                      "Working copy is locked. Please execute Cleanup command.");
                case UpdateDocumentFolderAuto.Result.ErrorOperationCancelledByUser:
                    return
                        MH.GetMessage(MH.Op.UpdateDocumentFolder,
                                      MH.Res.CannotPerform, "Operation cancelled by user.");
                case UpdateDocumentFolderAuto.Result.ErrorInOperationLog:
                    return MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.CannotPerform, "");
                case UpdateDocumentFolderAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.CannotPerform,
                                      "Working with documents opened by URLs is not supported.");

                // Getting no changes is still a success, not a CannotPerform, so callers must not
                // read this status as proof that files were updated.
                case UpdateDocumentFolderAuto.Result.SuccessNoChanges:
                    return
                        MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.Success,
                                      "No changes were made during update. Your working copy is up-to-date.");
                // Reported with the same MH.Res.Success status as SuccessNoChanges. Only the
                // detail text differs between the two outcomes.
                case UpdateDocumentFolderAuto.Result.SuccessWithChanges:
                    return
                        MH.GetMessage(MH.Op.UpdateDocumentFolder, MH.Res.Success, "Some files or folders were changed (added, deleted, renamed, replaced, restored or modified) during the update." + "Your working copy is up-to-date now.");
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Maps ResolveConflictsAuto values to messages for MH.Op.ResolveConflicts. UserCancelled
        /// and ErrorOperationCancelledByUser both produce the same cancellation text.
        /// ErrorNewDocument and ErrorActiveDocNotUnderSvn share the not-under-Subversion text. The
        /// user therefore reads the same message whichever value of each pair the command returns.
        /// </summary>
        public static string GetMessage(ResolveConflictsAuto.Result result)
        {
            switch (result)
            {
                case ResolveConflictsAuto.Result.UserCancelled:
                    return
                        MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform, "Operation cancelled by user.");
                case ResolveConflictsAuto.Result.ErrorActiveDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform,
                             "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");

                // A versioned document with nothing to resolve counts as a failure
                // (CannotPerform), not as a successful no-op.
                case ResolveConflictsAuto.Result.ErrorActiveDocNotInConflictState:
                    return MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform, "Document is not in conflict state.");

                case ResolveConflictsAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform, "There is no open document available.");
                case ResolveConflictsAuto.Result.ErrorNewDocument:
                    return MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform, "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case ResolveConflictsAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform, "Document format is not supported.");
                case ResolveConflictsAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform,
                                      "Working with documents opened by URLs is not supported.");
                case ResolveConflictsAuto.Result.ErrorOperationCancelledByUser:
                    return MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.CannotPerform, "Operation cancelled by user.");
                case ResolveConflictsAuto.Result.Success:
                    return MH.GetMessage(MH.Op.ResolveConflicts, MH.Res.Success);
                default:
                    throw new UnknownEnumValueException(result);
            }
        }


        /// <summary>
        /// Cleanup is the command that other messages here send users to when the working copy is
        /// locked. Its own failures are all checks on the active document or its folder, and each
        /// is reported as CannotPerform. Success has no detail.
        /// </summary>
        public static string GetMessage(CleanupAuto.Result result)
        {
            switch (result)
            {
                case CleanupAuto.Result.ErrorNewDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.Cleanup, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case CleanupAuto.Result.ErrorNoOpenDocument:
                    return
                        MH.GetMessage(MH.Op.Cleanup, MH.Res.CannotPerform,
                                      "There is no open document available.");
                // Like UpdateDocumentFolder, Cleanup checks the folder of the active document. The
                // same folder message is used for both.
                case CleanupAuto.Result.ErrorActiveDocFolderNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.Cleanup, MH.Res.CannotPerform,
                                      "Document folder is not under Subversion control. To add the folder with current document under Subversion control please execute 'Commit' command." + @"To learn how to start versioning your documents with SolbeRa please visit http://www.docs.example/startusing.html");
                case CleanupAuto.Result.ErrorUnsupportedDocFormat:
                    return
                        MH.GetMessage(MH.Op.Cleanup, MH.Res.CannotPerform,
                                      "Document format is not supported.");
                case CleanupAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.Cleanup, MH.Res.CannotPerform,
                                      "Working with documents opened by URLs is not supported.");
                case CleanupAuto.Result.Success:
                    return
                        MH.GetMessage(MH.Op.Cleanup, MH.Res.Success);
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Maps ShowLogAuto values. Every failure listed is a precondition on the active document:
        /// it must be open, versioned, in a supported format and not opened by URL. Success adds no
        /// detail.
        /// </summary>
        public static string GetMessage(ShowLogAuto.Result result)
        {
            switch (result)
            {
                case ShowLogAuto.Result.ErrorNewDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.ShowLog, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case ShowLogAuto.Result.ErrorNoOpenDocument:
                    return
                        MH.GetMessage(MH.Op.ShowLog, MH.Res.CannotPerform, "There is no open document available.");
                case ShowLogAuto.Result.ErrorActiveDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.ShowLog, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case ShowLogAuto.Result.ErrorUnsupportedDocFormat:
                    return
                        MH.GetMessage(MH.Op.ShowLog, MH.Res.CannotPerform,
                                      "Document format is not supported.");
                case ShowLogAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.ShowLog, MH.Res.CannotPerform,
                                      "Working with documents opened by URLs is not supported.");
                case ShowLogAuto.Result.Success:
                    return
                        MH.GetMessage(MH.Op.ShowLog, MH.Res.Success);
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Maps RevertAuto values to messages for MH.Op.Revert. Cancellation, preconditions and an
        /// unmodified document are all reported as CannotPerform.
        /// </summary>
        public static string GetMessage(RevertAuto.Result result)
        {
            switch (result)
            {
                case RevertAuto.Result.ErrorOperationCancelledByUser:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.CannotPerform,
                                      "Operation cancelled by user.");
                case RevertAuto.Result.ErrorNoOpenDocument:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.CannotPerform,
                                      "There is no open document available.");
                // Reverting a document with no local changes is refused rather than treated as a
                // success. Commit reports its own ErrorDocIsNotModified in the same way.
                case RevertAuto.Result.ErrorDocIsNotModified:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.CannotPerform,
                                      "Document has no changes.");
                case RevertAuto.Result.ErrorUnsupportedDocFormat:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.CannotPerform,
                                      "Document format is not supported.");
                case RevertAuto.Result.ErrorNewDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case RevertAuto.Result.ErrorActiveDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case RevertAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.CannotPerform,
                                      "Working with documents opened by URLs is not supported.");
                case RevertAuto.Result.Success:
                    return
                        MH.GetMessage(MH.Op.Revert, MH.Res.Success);
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Maps CopyLinkAuto values to messages for MH.Op.CopyLink. The error cases mirror the
        /// other commands, plus one extra case for repositories reached through a local file path.
        /// </summary>
        public static string GetMessage(CopyLinkAuto.Result result)
        {
            switch (result)
            {
                // ErrorNewDocHasNoLink uses the same not-under-Subversion text as
                // ErrorActiveDocNotUnderSvn, so both send the user to Commit.
                case CopyLinkAuto.Result.ErrorNewDocHasNoLink:
                    return MH.GetMessage(MH.Op.CopyLink, MH.Res.CannotPerform, "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case CopyLinkAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.CopyLink, MH.Res.CannotPerform, "There is no open document available.");
                case CopyLinkAuto.Result.ErrorActiveDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.CopyLink, MH.Res.CannotPerform,
                             "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case CopyLinkAuto.Result.Success:
                    // This is the only plain Success value in the class that adds a detail. It
                    // tells the user the link is ready to paste with CTRL+V.
                    return MH.GetMessage(MH.Op.CopyLink, MH.Res.Success,
                             "You can paste copied link by pressing CTRL+V shortcut in any text field.");
                case CopyLinkAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.CopyLink, MH.Res.CannotPerform,
                             "Document format is not supported.");
                case CopyLinkAuto.Result.ErrorUnsupportedCopyLinkForFileProtocol:
                    // The verbatim @ string keeps \line as literal text, which is the RTF
                    // line-break control word. A regular string literal would reject \l as an
                    // unknown escape and not compile.
                    return MH.GetMessage(MH.Op.CopyLink, MH.Res.CannotPerform,
                        @"Copying of local repository links (starting from file://) is not supported.\line To enable accessing documents by links via Internet please use repository accessible through http(s) or svn protocol.");
                case CopyLinkAuto.Result.ErrorOpenedByUrl:
                    return MH.GetMessage(MH.Op.CopyLink, MH.Res.CannotPerform,
                                                      "Working with documents opened by URLs is not supported.");
                default:
                    throw new UnknownEnumValueException(result);
            }
        }



        /// <summary>
        /// Maps GetLockAuto values to messages for MH.Op.GetLock. Each error value, including a
        /// lock the user already holds, is reported as CannotPerform, and Success has no detail.
        /// </summary>
        public static string GetMessage(GetLockAuto.Result result)
        {
            switch (result)
            {
                case GetLockAuto.Result.ErrorNewDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.GetLock, MH.Res.CannotPerform,
                                         "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case GetLockAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.GetLock, MH.Res.CannotPerform,
                                         "There is no open document available.");
                case GetLockAuto.Result.ErrorActiveDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.GetLock, MH.Res.CannotPerform,
                                         "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case GetLockAuto.Result.ErrorOperationCancelledByUser:
                    return MH.GetMessage(MH.Op.GetLock, MH.Res.CannotPerform,
                                         "Operation cancelled by user.");
                case GetLockAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.GetLock, MH.Res.CannotPerform,
                                         "Document format is not supported.");
                // Asking again for a lock the user already holds is reported as a failure, not as
                // a success.
                case GetLockAuto.Result.ErrorDocumentIsAlreadyLockedByMe:
                    return MH.GetMessage(MH.Op.GetLock, MH.Res.CannotPerform,
                                         "Document is already locked by you.");
                case GetLockAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.GetLock, MH.Res.CannotPerform,
                                                      "Working with documents opened by URLs is not supported.");
                case GetLockAuto.Result.Success:
                    return MH.GetMessage(MH.Op.GetLock, MH.Res.Success);
                default:
                    throw new UnknownEnumValueException(result);
            }
        }



        /// <summary>
        /// This enum names its cancel value OperationCancelledByUser without the Error prefix, but
        /// it is still reported with MH.Res.CannotPerform.
        /// </summary>
        public static string GetMessage(ReleaseLockAuto.Result result)
        {
            // Every value except Success maps to CannotPerform, including
            // OperationCancelledByUser.
            switch (result)
            {
                case ReleaseLockAuto.Result.ErrorNewDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.ReleaseLock, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case ReleaseLockAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.ReleaseLock, MH.Res.CannotPerform, "There is no open document available.");
                case ReleaseLockAuto.Result.ErrorActiveDocNotUnderSvn:
                    return
                        MH.GetMessage(MH.Op.ReleaseLock, MH.Res.CannotPerform,
                                      "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case ReleaseLockAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.ReleaseLock, MH.Res.CannotPerform, "Document format is not supported.");
                case ReleaseLockAuto.Result.OperationCancelledByUser:
                    return MH.GetMessage(MH.Op.ReleaseLock, MH.Res.CannotPerform, "Operation cancelled by user.");
                // Releasing when no lock is held is a failure. It is the counterpart of GetLock's
                // already-locked case.
                case ReleaseLockAuto.Result.ErrorDocumentWasNotLocked:
                    return MH.GetMessage(MH.Op.ReleaseLock, MH.Res.CannotPerform, "Document was not locked.");
                case ReleaseLockAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.ReleaseLock, MH.Res.CannotPerform,
                                                      "Working with documents opened by URLs is not supported.");
                case ReleaseLockAuto.Result.Success:
                    return MH.GetMessage(MH.Op.ReleaseLock, MH.Res.Success);
                default:
                    throw new UnknownEnumValueException(result);
            }
        }


        /// <summary>
        /// Private, so it is reachable only through the generic dispatcher with
        /// MH.Op.ToggleNeedsLock.
        /// </summary>
        static string GetMessage(ToggleNeedsLockAuto.Result result)
        {
            switch (result)
            {
                // Success carries no detail, so the message does not say which state the setting
                // is now in. No such state is passed to this method.
                case ToggleNeedsLockAuto.Result.Success:
                    return MH.GetMessage(MH.Op.ToggleNeedsLock, MH.Res.Success);
                case ToggleNeedsLockAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.ToggleNeedsLock, MH.Res.CannotPerform, "There is no open document available.");
                case ToggleNeedsLockAuto.Result.ErrorNewDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.ToggleNeedsLock, MH.Res.CannotPerform,
                             "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case ToggleNeedsLockAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.ToggleNeedsLock, MH.Res.CannotPerform,
                             "Document format is not supported.");
                // Same text as ErrorNewDocNotUnderSvn above, matching the way the other lock
                // commands report both values.
                case ToggleNeedsLockAuto.Result.ErrorActiveDocNotUnderSvn:
                    return MH.GetMessage(MH.Op.ToggleNeedsLock, MH.Res.CannotPerform,
                             "This document is not under Subversion control. Please execute 'Commit' command to start versioning it.");
                case ToggleNeedsLockAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.ToggleNeedsLock, MH.Res.CannotPerform,
                                                      "Working with documents opened by URLs is not supported.");
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Maps CommitAuto values to messages for MH.Op.Commit. Two values count as success: a
        /// plain commit, and one where nothing was sent after a conflict. Every other listed value
        /// is reported as CannotPerform.
        /// </summary>
        public static string GetMessage(CommitAuto.Result result)
        {
            switch (result)
            {
                case CommitAuto.Result.Success:
                    return MH.GetMessage(MH.Op.Commit, MH.Res.Success);
                // A commit that ends with nothing to send, because the conflict was resolved with
                // the repository version, still reports MH.Res.Success. Its detail explains why
                // nothing was committed.
                case CommitAuto.Result.SuccessNoChangesAfterConflict:
                    return MH.GetMessage(MH.Op.Commit, MH.Res.Success, "Nothing to commit: conflict resolved with current repository version.");
                case CommitAuto.Result.ErrorNoOpenDocument:
                    return MH.GetMessage(MH.Op.Commit, MH.Res.CannotPerform, "There is no open document available.");
                case CommitAuto.Result.ErrorOperationCancelledByUser:
                    return MH.GetMessage(MH.Op.Commit, MH.Res.CannotPerform, "Operation cancelled by user.");
                // Committing an unmodified document is refused as CannotPerform. It is not
                // reported as an empty success.
                case CommitAuto.Result.ErrorDocIsNotModified:
                    return MH.GetMessage(MH.Op.Commit, MH.Res.CannotPerform, "Document has no changes.");
                // A document that is both unversioned and in a tree conflict cannot be committed,
                // so Commit, usually the remedy for unversioned documents, gives no way out here.
                case CommitAuto.Result.ErrorDocumentIsNotUnderSvnAndIsInTreeConflict:
                    return
                        MH.GetMessage(MH.Op.Commit, MH.Res.CannotPerform,
                                      "This document cannot not be processed. Document is in tree conflict state.");
                case CommitAuto.Result.ErrorUnsupportedDocFormat:
                    return MH.GetMessage(MH.Op.Commit, MH.Res.CannotPerform, "Document format is not supported.");
                case CommitAuto.Result.ErrorOpenedByUrl:
                    return
                        MH.GetMessage(MH.Op.Commit, MH.Res.CannotPerform,
                                                      "Working with documents opened by URLs is not supported.");
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        #endregion
        #region Automatic behavior handling

        /// <summary>
        /// Maps the SvnToolResult codes shared by all commands. Here the caller supplies the
        /// operation, so a given code always yields the same detail and only the operation in the
        /// message changes. innerException is read only for SvnToolResult.Unexpected and ignored
        /// for every other code.
        /// </summary>
        public static string GetMessage(MH.Op operation, SvnToolResult result, Exception innerException)
        {
            // The advice in these texts, such as running Update or Cleanup, is fixed per code. It
            // does not depend on which operation failed.
            switch (result)
            {
                case SvnToolResult.Unexpected:
                    // With an exception, its full message from
                    // ExceptionHelper.GetFullExceptionMessage goes through RtfHelper.FormatPath
                    // and is placed after an RTF line break. With null, the detail is just
                    // "Internal error.". This is the only call in the class that passes the extra
                    // true argument to MH.GetMessage.
                    return MH.GetMessage(operation, MH.Res.CannotPerform, innerException != null ? String.Format(@"Internal error:\line {0}", RtfHelper.FormatPath(ExceptionHelper.GetFullExceptionMessage(innerException))) : "Internal error.", true);
                case SvnToolResult.WorkingCopyLocked:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Working copy is locked. Please execute Cleanup command.");
                // The text sends the user to Update, because this code means the repository has a
                // newer version than the one being worked on.
                case SvnToolResult.DocumentOutOfDate:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Document is out of date. Please execute Update command.");
                case SvnToolResult.DocumentInConflict:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Document is in conflict state.");
                // Cancellation is reported as CannotPerform here too, in line with the
                // command-specific overloads.
                case SvnToolResult.UserCancelledOperation:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Operation cancelled by user.");
                // Nothing is retried here. The text asks the user to run the command again so
                // credentials can be entered.
                case SvnToolResult.AuthorizationFailed:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Authorization failed. Please execute command again and enter your credentials.");
                case SvnToolResult.DocumentIsLocked:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Document is locked by somebody else.");
                // Lists three possible causes because this code does not say which one occurred.
                // The first two overlap DocumentIsLocked and
                // SameDocumentAlreadyExistsInTheRepository, which have their own cases when the
                // cause is known.
                case SvnToolResult.CannotConnectToRepository:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      @"Cannot connect to repository. Possible reasons are:\line " +
                                      @"1. Document is locked by somebody else. Ask them to release the lock or execute Get Lock command and confirm stealing lock.\line " +
                                      @"2. Document with the same name already exists in the repository. Rename the document and update folder.\line " +
                                      "3. Repository is not available. Check your network connection.");
                case SvnToolResult.ConnectionFailed:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Connection failed.");
                // The advice is to rename the document. The CannotConnectToRepository text
                // suggests renaming and updating the folder for the same cause.
                case SvnToolResult.SameDocumentAlreadyExistsInTheRepository:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "The same document already exists in the repository. Please rename it and try again.");
                // A failed lock or unlock lists several possible causes, because the result alone
                // does not tell which one applies.
                case SvnToolResult.LockError:
                    // The closing sentence points to Get Lock or Release Lock, the commands that
                    // can steal or break a lock, depending on what the user was doing.
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      @"Locking error occurs. Possible reasons and solutions:\line " +
                                      @"1. There's already a lock on the document.\line " +
                                      @"2. Lock is not found.\line " +
                                      @"3. You might not have sufficient rights.\line " +
                                      "Depends on what you are doing try to execute either 'Get lock' or 'Release lock' command to steal or break it.");
                case SvnToolResult.ExportErrorFileAccessDenied:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "Same file is being used by another process.");
                case SvnToolResult.FileNotFound:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "File with specified name not found: it might have been renamed.");
                // Commit can fix an unversioned document in place, but this code first needs the
                // file saved into a working copy folder before Commit is run.
                case SvnToolResult.OutOfWorkingCopy:
                    return
                        MH.GetMessage(operation, MH.Res.CannotPerform,
                                      "This document cannot be placed under Subversion control in its current location. Please save the document into working copy folder and execute 'Commit' command. " +
                                      @"To learn how to create a working copy please visit http://www.docs.example/startusing.html");
                // The text covers two causes: other open documents holding files, and a corrupted
                // working copy. For the second it suggests Cleanup first and then a fresh
                // checkout.
                case SvnToolResult.FileLockedInWorkingCopy:
                    return MH.GetMessage(operation, MH.Res.CannotPerform,
                             @"Problem running internal Subversion log. Possible reasons are:\line " +
                             @"1.Some opened document(s) must have prevented operation from successfull execution. Please try closing all open documents except current one. Do it either in current folder or in all working copy depending on operation.\line " +
                             @"2.Working copy corrupted. Try to execute cleanup first. If it doesn't help do a fresh checkout.");
                // The advice is to move the files named in the progress window out of the working
                // copy and update again, so the update can write its own versions.
                case SvnToolResult.FileObstucted:
                    return MH.GetMessage(operation, MH.Res.CannotPerform,
                             @"Some document(s) exist on disk when updating. Please move file(s) shown in the progress window out of the working copy folder and perform update again.");
                case SvnToolResult.MissingLock:
                    return MH.GetMessage(operation, MH.Res.CannotPerform,
                                         @"Lock for this document not found.");
            }
            // The switch has no default, and every listed case returns. Only codes without a case
            // reach this throw.
            throw new UnknownEnumValueException(result);
        }

        #endregion
    }
}
