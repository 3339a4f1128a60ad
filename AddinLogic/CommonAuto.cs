/*
 * Runs the add-in's Subversion commands for the current document through step-by-step automata.
 * Each public command asks autoFactory for an automaton and drives it with ExecuteAuto, which
 * calls ProcessAutoRequest for every request the automaton emits. ProcessAutoRequest carries out
 * that request against the document controller, the Subversion helpers ch and sih, and the shared
 * ribbon status cache. After the run, the status is usually refreshed and the result is shown to
 * the user. Public commands pass exceptions to the exception policy and rethrow only when it asks
 * them to, while the "Sub" helpers let exceptions rise to their caller. ShowLog must set
 * showLogRevisionCount before its automaton runs, because the SvnShowLog request reads it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Utils;
using Utils.Exceptions;
using Utils.FileSystem;
using Utils.Logging;
using Core.Exceptions;
using Addin.Logic.Automata;
using Addin.Logic.Views;
using Addin.Resources;
using Op = Addin.Resources.MH.Op;
using Res = Addin.Resources.MH.Res;

namespace Addin.Logic
{
    public partial class CommonAuto
    {
        /// <summary>
        /// Not readonly because the Create overload that takes an AutoFactory swaps in the caller's
        /// factory after construction.
        /// </summary>
        private AutoFactory autoFactory;
        /// <summary>
        /// Shared operation context: it supplies the document content, the document manager, the
        /// ribbon data and status cache, and the UI controller for every request.
        /// </summary>
        private readonly IOperationContext oc;
        private readonly IUserInteractionController uic;
        /// <summary>
        /// Decides per operation whether a caught exception is only reported (false) or must be
        /// rethrown (true).
        /// </summary>
        private readonly CommonAutoExceptionPolicy ep;
        /// <summary>
        /// Runs the Subversion commands that change things, such as add, commit, lock, revert,
        /// update and export.
        /// </summary>
        private readonly ICommonAutoSvnCommandHelper ch;
        /// <summary>
        /// Runs read-only Subversion queries: info for conflict files, needs-lock state and disk
        /// status.
        /// </summary>
        private readonly ISvnInformationHelper sih;
        /// <summary>
        /// Revision count chosen by the last ShowLog call. It is read later by the SvnShowLog
        /// request and passed on to the log view.
        /// </summary>
        private int showLogRevisionCount;

        #region Creation

        /// <summary>
        /// Builds an interactive instance whose cancellation and progress are tied to the UI
        /// controller.
        /// </summary>
        public static CommonAuto Create(IOperationContext operationContext)
        {
            // Captured by both delegates. Once the progress dialog's cancel event fires, the
            // cancel delegate returns true for the rest of this instance's life.
            bool cancelling = false;
            operationContext.Uic.ProgressCancelled += delegate { cancelling = true; };

            return new CommonAuto(operationContext,
                delegate { return cancelling; },
                delegate(NotificationArgs args)
                {
                    // Each notification goes to the status watcher and also updates the progress
                    // display.
                    operationContext.StatusWatcher.Notify(args);
                    operationContext.Uic.UpdateProgressStatus(args);
                }
            );
        }

        /// <summary>
        /// Builds an instance with no owner window. Cancellation always reports false, the info
        /// helper drops its notifications, and the command helper notifies only the status watcher.
        /// </summary>
        public static CommonAuto CreateSilent(IOperationContext operationContext)
        {
            ISvnInformationHelper sih = new SvnInformationHelper((IWin32Window)null,
                                                                delegate { /* do nothing */ });

            ICommonAutoSvnCommandHelper sch = new CommonAutoSvnCommandHelper(operationContext.Data.DocumentContent,
                                                                            (IWin32Window)null,
                                                                            delegate { return false; },
                                                                            delegate(NotificationArgs args)
                                                                            {
                                                                                operationContext.StatusWatcher.Notify(args);
                                                                            });
            return new CommonAuto(operationContext, sih, sch);
        }

        /// <summary>
        /// Lets the caller inject both helpers; a default AutoFactory is then built from the
        /// injected info helper.
        /// </summary>
        public static CommonAuto Create(IOperationContext operationContext, SvnInformationHelper sih, ICommonAutoSvnCommandHelper sch)
        {
            return new CommonAuto(operationContext, sih, sch);
        }

        /// <summary>
        /// Builds the normal interactive instance first, then replaces its default factory with the
        /// given one.
        /// </summary>
        public static CommonAuto Create(IOperationContext operationContext, AutoFactory autoFactory)
        {
            CommonAuto ret = Create(operationContext);
            ret.autoFactory = autoFactory;
            return ret;
        }

        /// <summary>
        /// Fully injected form: no helper or factory is built here.
        /// </summary>
        public static CommonAuto Create(IOperationContext operationContext, ISvnInformationHelper sih, ICommonAutoSvnCommandHelper sch, AutoFactory autoFactory)
        {
            return new CommonAuto(operationContext, sih, sch, autoFactory);
        }

        /// <summary>
        /// Builds both helpers around the owner window from the caching window getter and the given
        /// cancel and notification delegates, then continues through the three-argument
        /// constructor.
        /// </summary>
        private CommonAuto(IOperationContext operationContext, Utils.IsCancellingDelegate cancellingDelegate, Utils.NotificationDelegate notificationDelegate)
            :this(operationContext,
                new SvnInformationHelper(operationContext.Win32CachingWindowGetter.GetWin32Window(), notificationDelegate),
                new CommonAutoSvnCommandHelper(operationContext.Data.DocumentContent, operationContext.Win32CachingWindowGetter.GetWin32Window(), cancellingDelegate, notificationDelegate))

        {
            // do nothing
        }

        /// <summary>
        /// Adds a default AutoFactory built on the same info helper, so the automata and the
        /// request handlers share one sih.
        /// </summary>
        private CommonAuto(IOperationContext operationContext, ISvnInformationHelper sih, ICommonAutoSvnCommandHelper sch)
            :this(operationContext, sih, sch, new AutoFactory(operationContext, sih, operationContext.Uic))
        {
            // do nothing
        }

        /// <summary>
        /// Final constructor that every other one reaches. The exception policy is created here
        /// around the context's UI controller.
        /// </summary>
        private CommonAuto(IOperationContext operationContext, ISvnInformationHelper sih, ICommonAutoSvnCommandHelper sch, AutoFactory autoFactory)
        {
            oc = operationContext;
            uic = operationContext.Uic;
            ep = new CommonAutoExceptionPolicy(uic);

            ch = sch;
            this.sih = sih;
            this.autoFactory = autoFactory;
        }

        #endregion // Creation

        #region Copy Link

        /// <summary>
        /// Runs the copy-link automaton and shows its result. As in every public command below, a
        /// caught exception is passed to the policy, and "throw;" rethrows it with its original
        /// stack only when the policy returns true.
        /// </summary>
        public void CopyLink()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.CopyLink, autoFactory.CreateCopyLinkAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.CopyLink, ex))
                {
                    throw;
                }
            }
        }

        #endregion

        #region Commit

        public void Commit()
        {
            try
            {
                IAuto<CommitAuto.Result> autoCommit = autoFactory.CreateCommitAuto();
                ExecuteAutoAndShowResult(Op.Commit, autoCommit, true);
                // The message is applied only after a successful commit. A failed or cancelled
                // commit leaves the ribbon's commit message state as it was.
                if (autoCommit.IsSuccessResult)
                {
                    oc.Data.RibbonData.ApplyCurrentUserCommitMessage();
                }
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.Commit, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Commit

        #region Steal Lock

        // does not handle any exceptions, throws exceptions to higher handlers
        void StealLockSub()
        {
            // Runs a nested steal-lock automaton, reached from commit and get-lock requests that
            // hit a lock error.
            IAuto<StealLockAuto.Result> auto = autoFactory.CreateStealLockAuto();
            ExecuteAuto(Op.StealLock, auto, true);
                
            if (!auto.IsSuccessResult)
            {
                // A user cancel is mapped to a distinct exception so callers can tell it apart
                // from a real failure, which is logged and raised as SubOperationFailedException.
                if (auto.CurrentResult == StealLockAuto.Result.ErrorOperationCancelledByUser)
                {
                    throw new OperationCancelledByUserException();
                }
                else
                {
                    Logger.WriteWarningFormat(LogSource.UICommands, "Cannot steal lock for the document: '{0}'", AutoMH.GetMessage(Op.StealLock, auto.CurrentResult));
                    throw new SubOperationFailedException<StealLockAuto.Result>(Op.StealLock, auto.CurrentResult);
                }
            }
        }

        #endregion Steal Lock

        #region Update

        public void Update()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.Update, autoFactory.CreateUpdateAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.Update, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Update

        #region Update Document Folder

        public void UpdateDocumentFolder()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.UpdateDocumentFolder, autoFactory.CreateUpdateDocumentFolderAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.UpdateDocumentFolder, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Update Document Folder

        #region Resolve Conflicts

        public void ResolveConflicts()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.ResolveConflicts, autoFactory.CreateResolveConflictsAuto(true), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.ResolveConflicts, ex))
                {
                    throw;
                }
            }
        }

        // does not handle any exceptions, throws exceptions to higher handlers
        void ResolveConflictsSub(Op operation, IDocumentController documentController, bool useMultiEditingIfAllowed)
        {
            // Reuses the caller's document controller instead of going through the
            // status-refreshing ExecuteAuto overload. The nested run therefore does no status
            // refresh and no cache cleanup of its own.
            IAuto<ResolveConflictsAuto.Result> auto = autoFactory.CreateResolveConflictsAuto(useMultiEditingIfAllowed);
            ExecuteAuto(operation, auto, documentController);
            if (!auto.IsSuccessResult)
            {
                // The log message and the exception always name Op.ResolveConflicts, whichever
                // operation started the nested run.
                Logger.WriteWarningFormat(LogSource.UICommands, "Cannot resolve conflict on the document: '{0}'", AutoMH.GetMessage(Op.ResolveConflicts, auto.CurrentResult));
                throw new SubOperationFailedException<ResolveConflictsAuto.Result>(Op.ResolveConflicts, auto.CurrentResult);
            }
        }

        #endregion // Resolve Conflicts

        #region Revert

        public void Revert()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.Revert, autoFactory.CreateRevertAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.Revert, ex))
                {
                    throw;
                }
            }
        }

        #endregion

        #region Cleanup
        
        public void Cleanup()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.Cleanup, autoFactory.CreateCleanupAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.Cleanup, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Cleanup

        #region Get Lock

        public void GetLock()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.GetLock, autoFactory.CreateGetLockAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.GetLock, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Get Lock

        #region Release Lock

        public void ReleaseLock()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.ReleaseLock, autoFactory.CreateReleaseLockAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.ReleaseLock, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Release Lock

        #region Toggle Needs Lock

        public void ToggleNeedsLock()
        {
            try
            {
                ExecuteAutoAndShowResult(Op.ToggleNeedsLock, autoFactory.CreateToggleNeedsLockAuto(), true);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.ToggleNeedsLock, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Toggle Needs Lock

        #region Update Status

        // does not handle any exceptions, throws exceptions to higher handlers
        void UpdateStatusSub()
        {
            // Disk status is never served from cache here. It is called from ExecuteAuto's finally
            // block, and passing Op.UpdateStatusSilent stops that finally block from calling it
            // again.
            IAuto<UpdateStatusAuto.Result> auto = autoFactory.CreateUpdateStatusAuto(false);
            ExecuteAuto(Op.UpdateStatusSilent, auto, true);
        }
        
        #endregion // Update Status

        #region Confirm Release Lock If Locked

        public ConfirmReleaseLockCommitIfLockedChangedAuto.Result ConfirmReleaseLockIfLocked()
        {
            // Has no catch, so exceptions reach the caller. The raw automaton result is returned
            // for the caller to act on. On success, ExecuteAuto also suppresses the document
            // controller's restore step.
            IAuto<ConfirmReleaseLockCommitIfLockedChangedAuto.Result> auto = autoFactory.CreateConfirmReleaseLockIfLockedAuto();
            ExecuteAuto(Op.ConfirmReleaseLockIfLocked, auto, true);
            return auto.CurrentResult;
        }

        #endregion // Confirm Release Lock If Locked

        #region UpdateSvnStatusCache

        /// <summary>
        /// Background status refresh. Any exception is only logged, so the user never sees a
        /// failure here.
        /// </summary>
        public void UpdateStatusSilent(bool cacheDiskStatus)
        {
            try
            {
                // With cacheDiskStatus true, the UpdateSvnStatusCacheCacheDiskStatus request can
                // reuse a cached disk status instead of querying Subversion again.
                IAuto<UpdateStatusAuto.Result> auto = autoFactory.CreateUpdateStatusAuto(cacheDiskStatus);
                ExecuteAuto(Op.UpdateStatusSilent, auto, true);
            }
            catch (Exception ex)
            {
                Logger.WriteException(LogSource.Logic, ex);
            }
        }

        #endregion // UpdateSvnStatusCache

        #region Feedback, Register, About

        /// <summary>
        /// Only opens UI dialogs. No automaton or status refresh is involved, though exceptions
        /// still go through the policy.
        /// </summary>
        public void SendFeedback()
        {
            try
            {
                uic.ShowSendFeedback();
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.SendFeedback, ex))
                {
                    throw;
                }
            }
        }

        public void Register()
        {
            try
            {
                uic.ShowRegister();
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.Register, ex))
                {
                    throw;
                }
            }
        }

        public void About()
        {
            try
            {
                uic.ShowAbout();
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.About, ex))
                {
                    throw;
                }
            }
        }

        #endregion // Feedback, Register, About

        #region Placing Document In Version Control

        /// <summary>
        /// Offers to move or copy a document that lies outside any working copy into the
        /// working-copy folder. It returns false when no folder is configured or the user picks
        /// neither button; the SvnAdd request turns that into a user cancel.
        /// </summary>
        bool SaveDocumentToWorkingCopySub(IDocumentController documentController)
        {
            string wcPath = GetWcPath();
            if (wcPath == null)
            {
                return false;
            }

            DocumentId docId = documentController.GetDocumentId();
            // A missing id or path is treated as a programming error, not as a cancel.
            if (docId == null || docId.Value == null)
            {
                throw new ArgumentNullException("documentId");
            }

            RichQuestionResult result = uic.ShowRichQuestion("Placing document under Subversion control",
                                            @"{\cf1 Current document located outside any Subversion working copy folder.}" + @"\line " +
                                            @"Press \b Move to 'My Versioned Documents' \b0 button to move the document into chosen folder. The default working copy folder is the one created during the installation:" + @"\line " +
                                            string.Format(@"'{0}'.\line ", RtfHelper.FormatPath(wcPath)) +
                                            @"Press \b Copy to 'My Versioned Documents' \b0 button to put the document copy into the specified folder.\line \line " +
                                            @"To learn how to create a working copy please visit http://www.svnaddin.example/startusing.html",
                                            "&Move to 'My Versioned Documents'",
                                            "&Copy to 'My Versioned Documents'");

            // Move: the document is first saved into the working copy, then the original file is
            // removed. A failed save throws SaveException before anything is deleted.
            if (result == RichQuestionResult.Button1Pressed)
            {
                if (!SaveDocumentToWC(wcPath, docId))
                {
                    throw new SaveException();
                }

                // Failing to delete the original does not fail the move. The user is only warned,
                // because the document already lives in the working copy.
                if (!Utils.FileSystem.FileSystemHelper.TryRemoveFile(docId.Value))
                {
                    uic.ShowWarning(string.Format("Cannot delete file '{0}' during move operation. The file can be busy now. Try to delete it later.",
                        RtfHelper.FormatPath(docId.Value)));
                }
                return true;
            }
            else if (result == RichQuestionResult.Button2Pressed)
            {
                // Copy: the original file is kept and only the new copy becomes the current
                // document.
                return SaveDocumentToWC(wcPath, documentController.GetDocumentId());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the document under the same file name inside wcPath. For example, wcPath "D:\Docs"
        /// and document "C:\a\b.xlsx" give "D:\Docs\b.xlsx". The returned content then replaces the
        /// shared document content. It always returns true, so failures surface only as exceptions.
        /// </summary>
        bool SaveDocumentToWC(string wcPath, DocumentId docId)
        {
            if (docId == null || docId.Value == null)
            {
                throw new ArgumentNullException("docId");
            }
            IDocumentContent newDC = oc.DocumentManager.SaveDocumentAs(docId, new DocumentId(System.IO.Path.Combine(wcPath, System.IO.Path.GetFileName(docId.Value))), true);
            oc.Data.DocumentContent.Update(newDC);

            return true;
        }

        static string GetWcPath()
        {
            // Stays null when reading the registry throws; the exception is logged as a warning. A
            // null result makes callers skip the working-copy path.
            string wcPath = null;
            try
            {
                RegistryHelper regHelper = new RegistryHelper("SolbeRa");
                wcPath = regHelper.ReadVersionedDocumentsKey();
            }
            catch (Exception e)
            {
                Logger.WriteWarningFormat(LogSource.UICommands, "Cannot get 'My Versioned Documents' path from registry:\r\n {0}.", e.ToString());
            }

            return wcPath;
        }

        #endregion // Placing Document In Version Control

        #region Execution

        // does not handle any exceptions, throws exceptions to higher handlers
        internal void ProcessAutoRequest(Op operation, CommonAutoRequest request, IDocumentController documentController)
        {
            // Each case performs one request from an automaton step. "NoUnblock" cases use the
            // full name from the shared document content, while the others take the path returned
            // by documentController.UnblockHandle(). Exceptions are not handled here unless a case
            // catches them itself.
            switch (request)
            {
                case CommonAutoRequest.NewDocumentStartVersioning:
                    string wcPath = GetWcPath();
                    DocumentId currentDocId = documentController.GetDocumentId();
                    // Without a configured working-copy folder or a saved document path, this
                    // falls back to a plain save. The controller then records the id the save
                    // returns.
                    if (wcPath == null || currentDocId == null || currentDocId.Value == null)
                    {
                        documentController.SetDocumentId(documentController.Save());
                    }
                    else
                    {
                        SaveDocumentToWC(wcPath, currentDocId);
                    }
                    break;
                case CommonAutoRequest.DocumentSave:
                    DocumentId newDocId = documentController.Save();
                    documentController.SetDocumentId(newDocId);
                    break;
                case CommonAutoRequest.DocumentUnblockSaveToTemp:
                    documentController.UnblockHandleTempSaveChanges();
                    break;
                case CommonAutoRequest.DocumentSetSavedToTrue:
                    documentController.DocumentSetSaved();
                    break;
                case CommonAutoRequest.ReplaceDocumentWithTemp:
                    // Copies the temporary copy's file over the document's own file. Both ids must
                    // be set, because .Value is read from each.
                    FileSystemHelper.CopyFile1OnTopOfFile2(documentController.GetTempDocumentId().Value, documentController.GetDocumentId().Value);
                    break;
                case CommonAutoRequest.SvnResolveConflicts:
                    ResolveConflictsSub(operation, documentController, true);
                    break;
                case CommonAutoRequest.SvnResolveConflictsNoMultiEditing:
                    ResolveConflictsSub(operation, documentController, false);
                    break;
                // A document outside any working copy is not an error here. The user is offered to
                // move or copy it into the working copy, and a refusal becomes a user cancel.
                // Every other Subversion error is rethrown.
                case CommonAutoRequest.SvnAdd:
                    try
                    {
                        ch.SvnAddDocument();
                    }
                    catch (SvnToolException e)
                    {
                        if (e.ErrorCode == Core.Exceptions.SvnToolResult.OutOfWorkingCopy)
                        {
                            if (!SaveDocumentToWorkingCopySub(documentController))
                            {
                                throw new OperationCancelledByUserException();
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    break;
                case CommonAutoRequest.SvnCommit:
                    try
                    {
                        // The first attempt uses the path returned by unblocking the document
                        // handle. On a lock error, the retry below uses the full name instead,
                        // since the handle was already unblocked.
                        CommitChoosingLevelAndDefaultComment(oc.Data.RibbonData.UserCommitMessage, documentController.UnblockHandle());
                    }
                    catch (SvnToolException e)
                    {
                        if (e.ErrorCode == SvnToolResult.LockError || e.ErrorCode == SvnToolResult.DocumentIsLocked)
                        {
                            // A lock error during commit steals the lock through a nested
                            // automaton and commits once more. If the steal fails or is cancelled,
                            // its exception ends this request.
                            StealLockSub();
                            CommitChoosingLevelAndDefaultComment(oc.Data.RibbonData.UserCommitMessage, oc.Data.DocumentContent.GetFullName());
                        }
                        else
                        {
                            throw;
                        }
                    }
                    break;
                case CommonAutoRequest.SvnCommitNoUnblock:
                    try
                    {
                        CommitChoosingLevelAndDefaultComment(oc.Data.RibbonData.UserCommitMessage, oc.Data.DocumentContent.GetFullName());
                    }
                    catch (SvnToolException e)
                    {
                        if (e.ErrorCode == SvnToolResult.LockError || e.ErrorCode == SvnToolResult.DocumentIsLocked)
                        {
                            StealLockSub();
                            CommitChoosingLevelAndDefaultComment(oc.Data.RibbonData.UserCommitMessage, oc.Data.DocumentContent.GetFullName());
                        }
                        else
                        {
                            throw;
                        }
                    }
                    break;
                case CommonAutoRequest.DocumentSetCorrectMimeType:
                    // The MIME type is derived from the document's file extension.
                    ch.SvnSetMimeType(MimeTypeHelper.GetMimeTypeByFileExtension(oc.Data.DocumentContent.GetExtension()));
                    break;
                case CommonAutoRequest.SvnCleanupParentDirNoUnblock:
                    // Cleans the folder that holds the document, not just the document file.
                    CleanupDirChoosingLevel(FileSystemHelper.GetParentDir(oc.Data.DocumentContent.GetFullName()));
                    break;
                case CommonAutoRequest.SvnCleanupParentDir:
                    CleanupDirChoosingLevel(FileSystemHelper.GetParentDir(documentController.UnblockHandle()));
                    break;
                case CommonAutoRequest.SvnRevert:
                    ch.SvnRevert(documentController.UnblockHandle());
                    break;
                case CommonAutoRequest.SvnRevertIfChangesPersit:
                    ch.SvnRevertIfChangesPersist(oc.Data.DocumentContent.GetFullName());
                    break;
                case CommonAutoRequest.SvnUpdateNonModifiedDocument:
                    ch.SvnUpdate(documentController.UnblockHandle());
                    break;
                case CommonAutoRequest.SvnUpdateDocumentFolder:
                    ch.SvnUpdateDocumentFolder(documentController.UnblockHandle());
                    break;
                case CommonAutoRequest.SvnUpdateModifiedDocument:
                    ch.SvnUpdate(documentController.UnblockHandle());
                    break;
                case CommonAutoRequest.SvnResolveConflictsUsingMine:
                    // When Subversion records no "mine" conflict file, the conflict is only marked
                    // resolved. Otherwise the document is resolved using that file.
                    Core.SvnInfoResult infoMine = sih.SvnGetInfo(oc.Data.DocumentContent.GetFullName());
                    if (infoMine.ConflictedMineFile == null)
                    {
                        ch.SvnMarkAsResolved(oc.Data.DocumentContent.GetFullName());
                    }
                    else
                    {
                        ch.SvnMarkAsResolvedUsingMine(documentController.UnblockHandle(), infoMine.ConflictedMineFile);
                    }
                    break;
                case CommonAutoRequest.SvnResolveConflictsUsingTheir:
                    Core.SvnInfoResult infoTheir = sih.SvnGetInfo(oc.Data.DocumentContent.GetFullName());
                    // Resolves by taking the file from the other side of the conflict, as reported
                    // by SvnGetInfo.
                    ch.SvnMarkAsResolvedUsingTheir(documentController.UnblockHandle(), infoTheir.ConflictedNewFile);
                    break;
                case CommonAutoRequest.SvnResolveConflictsUsingMergeTheirToMine:
                    Core.SvnInfoResult infoToMine = sih.SvnGetInfo(oc.Data.DocumentContent.GetFullName());

                    string fullFileName = oc.Data.DocumentContent.GetFullName();
                    // Reopens the document from disk so the merge below works on the file's
                    // current content.
                    oc.Data.DocumentContent.Update(oc.DocumentManager.ReopenDocument(fullFileName));

                    // Application alerts stay disabled for the whole merge attempt, fallbacks
                    // included, and are restored when this scope is disposed.
                    using (DisableAppAlerts d = new DisableAppAlerts(oc))
                    {
                        try
                        {
                            // First try: merge the other side's conflict file into the open
                            // document, then close it.
                            oc.DocumentManager.Merge(oc.Data.DocumentContent.GetDocumentId(), infoToMine.ConflictedNewFile);
                            oc.DocumentManager.CloseDocument(oc.Data.DocumentContent.GetDocumentId());
                        }
                        catch (System.Runtime.InteropServices.COMException e)
                        {
                            Logger.WriteDebug(LogSource.UICommands, e.ToString());

                            // Fallback is a merge in the other direction. Both files are backed up
                            // to temp files, their contents are swapped on disk, and the reopened
                            // document is the other side's version, into which the user's version
                            // is merged.
                            oc.DocumentManager.CloseDocument(oc.Data.DocumentContent.GetDocumentId());

                            string mergeBackup = System.IO.Path.GetTempFileName();
                            string currentBackup = System.IO.Path.GetTempFileName();

                            FileSystemHelper.CopyFile1OnTopOfFile2(infoToMine.ConflictedNewFile, mergeBackup);
                            FileSystemHelper.CopyFile1OnTopOfFile2(fullFileName, currentBackup);
                            // After these two copies, the conflict file holds the user's version
                            // and the document path holds the other side's version, taken from
                            // mergeBackup.
                            FileSystemHelper.CopyFile1OnTopOfFile2(fullFileName, infoToMine.ConflictedNewFile);
                            FileSystemHelper.CopyFile1OnTopOfFile2(mergeBackup, fullFileName);

                            oc.Data.DocumentContent.Update(oc.DocumentManager.ReopenDocument(fullFileName));

                            try
                            {
                                oc.DocumentManager.Merge(oc.Data.DocumentContent.GetDocumentId(), infoToMine.ConflictedNewFile);
                                oc.DocumentManager.CloseDocument(oc.Data.DocumentContent.GetDocumentId());
                            }
                            catch (System.Runtime.InteropServices.COMException)
                            {
                                oc.DocumentManager.CloseDocument(oc.Data.DocumentContent.GetDocumentId());

                                // If the reverse merge also fails, both files get their original
                                // contents back from the backups. Then the conflict is resolved
                                // without multi-editing by a recursive call on this method.
                                FileSystemHelper.CopyFile1OnTopOfFile2(mergeBackup, infoToMine.ConflictedNewFile);

                                // we must restore current file and try resolving without multi editing
                                FileSystemHelper.CopyFile1OnTopOfFile2(currentBackup, fullFileName);
                                oc.Data.DocumentContent.Update(oc.DocumentManager.ReopenDocument(fullFileName));
                                try
                                {
                                    ProcessAutoRequest(operation, CommonAutoRequest.SvnResolveConflictsNoMultiEditing, documentController);
                                }
                                finally
                                {
                                    // The reopened document is closed even when the
                                    // non-multi-editing resolution throws.
                                    oc.DocumentManager.CloseDocument(oc.Data.DocumentContent.GetDocumentId());
                                }
                            }
                        }
                    }
                    // Reached only when one of the paths above completed without throwing; the
                    // document is then marked resolved.
                    ch.SvnMarkAsResolved(fullFileName);
                    break;
                case CommonAutoRequest.SvnGetLockNoUnblock:
                    try
                    {
                        ch.SvnGetLock(oc.Data.DocumentContent.GetFullName());
                    }
                    catch (SvnToolException e)
                    {
                        // The Op.StealLock guard matters. If a request inside the steal-lock
                        // automaton hits a lock error, the error is rethrown instead of starting
                        // another nested steal.
                        if (operation != Op.StealLock && (e.ErrorCode == SvnToolResult.LockError || e.ErrorCode == SvnToolResult.DocumentIsLocked))
                        {
                            StealLockSub();
                        }
                        else
                        {
                            throw;
                        }
                    }
                    break;
                case CommonAutoRequest.SvnGetLock:
                    try
                    {
                        ch.SvnGetLock(documentController.UnblockHandle());
                    }
                    catch (SvnToolException e)
                    {
                        if (operation != Op.StealLock && (e.ErrorCode == SvnToolResult.LockError || e.ErrorCode == SvnToolResult.DocumentIsLocked))
                        {
                            StealLockSub();
                        }
                        else
                        {
                            throw;
                        }
                    }
                    break;
                case CommonAutoRequest.SvnReleaseLock:
                    ch.SvnReleaseLock(documentController.UnblockHandle());
                    break;
                case CommonAutoRequest.SvnReleaseLockNoUnblock:
                    ch.SvnReleaseLock(oc.Data.DocumentContent.GetFullName());
                    break;
                case CommonAutoRequest.SvnStealLock:
                    ch.SvnStealLock(oc.Data.DocumentContent.GetFullName());
                    break;
                case CommonAutoRequest.SvnBreakLock:
                    ch.SvnBreakLock(oc.Data.DocumentContent.GetFullName());
                    break;
                case CommonAutoRequest.SvnSetNeedsLock:
                    ch.SvnSetNeedsLock(documentController.UnblockHandle());
                    break;
                case CommonAutoRequest.SvnSetNeedsLockAndGetLock:
                    ch.SvnSetNeedsLockAndGetLock(oc.Data.DocumentContent.GetFullName());
                    break;
                case CommonAutoRequest.SvnClearNeedsLockNoUnblock:
                    ch.SvnClearNeedsLock(oc.Data.DocumentContent.GetFullName());
                    break;
                case CommonAutoRequest.UpdateSvnStatusCache:
                    // Builds a fresh status from needs-lock, unsaved changes and disk status, then
                    // stores it in the shared ribbon cache under the current document id.
                    DocumentStatus svnStatus = new DocumentStatus(
                                    sih.SvnGetCurrentNeedsLock(oc.Data.DocumentContent.GetFullName()),
                                    oc.Data.DocumentContent.GetHasDocumentAnyUnsavedChanges(),
                                    sih.SvnGetDiskStatus(oc.Data.DocumentContent.GetFullName()));
                    oc.Data.RibbonData.StatusCache.Update(oc.Data.DocumentContent.GetDocumentId(), svnStatus);
                    break;
                case CommonAutoRequest.UpdateSvnStatusCacheCacheDiskStatus:
                    // Returns false when the cache holds no entry to reuse for this document. Only
                    // then is the disk status queried from Subversion.
                    bool stateExists = oc.Data.RibbonData.StatusCache.UpdateWithDiskStatusCaching(
                        oc.Data.DocumentContent.GetDocumentId(),
                        oc.Data.DocumentContent.GetHasDocumentAnyUnsavedChanges());

                    if (!stateExists)
                    {
                        DocumentStatus svnStatus2 = new DocumentStatus(
                                    sih.SvnGetCurrentNeedsLock(oc.Data.DocumentContent.GetFullName()),
                                    oc.Data.DocumentContent.GetHasDocumentAnyUnsavedChanges(),
                                    sih.SvnGetDiskStatus(oc.Data.DocumentContent.GetFullName()));
                        oc.Data.RibbonData.StatusCache.Update(oc.Data.DocumentContent.GetDocumentId(), svnStatus2);
                    }
                    break;
                case CommonAutoRequest.UpdateSvnStatusCacheToNoDocument:
                    // No document is open, so the whole cache is emptied rather than one entry
                    // being updated.
                    oc.Data.RibbonData.StatusCache.Clear();
                    break;
                case CommonAutoRequest.UpdateSvnStatusCacheToUnsupportedDocFormat:
                    DocumentStatus documentSvnStatus = new DocumentStatus(DocumentStatus.DiskStatusEnum.UnsupportedDocFormat);
                    oc.Data.RibbonData.StatusCache.Update(oc.Data.DocumentContent.GetDocumentId(), documentSvnStatus);
                    break;
                case CommonAutoRequest.UpdateSvnStatusCacheToUnversioned:
                    DocumentStatus unversionedStatus = new DocumentStatus(DocumentStatus.DiskStatusEnum.Unversioned);
                    oc.Data.RibbonData.StatusCache.Update(oc.Data.DocumentContent.GetDocumentId(), unversionedStatus);
                    break;
                case CommonAutoRequest.UpdateSvnStatusCacheToNotUnderSvn:
                    // Records the same Unversioned disk status as
                    // UpdateSvnStatusCacheToUnversioned.
                    DocumentStatus notDocumentSvnStatus = new DocumentStatus(DocumentStatus.DiskStatusEnum.Unversioned);
                    oc.Data.RibbonData.StatusCache.Update(oc.Data.DocumentContent.GetDocumentId(), notDocumentSvnStatus);
                    break;
                case CommonAutoRequest.UpdateSvnStatusCacheToUnknown:
                    DocumentStatus unknown = new DocumentStatus(DocumentStatus.DiskStatusEnum.Unknown);
                    oc.Data.RibbonData.StatusCache.Update(oc.Data.DocumentContent.GetDocumentId(), unknown);
                    break;
                case CommonAutoRequest.SvnShowLog:
                    List<LogEntry> logCache = new List<LogEntry>();
                    // Requests as many log entries as the last ShowLog call set in
                    // showLogRevisionCount.
                    var log = ch.SvnGetLog(oc.Data.DocumentContent.GetFullName(), showLogRevisionCount);
                    // Each Subversion entry is copied into the view's own LogEntry type before the
                    // list is handed to the view.
                    foreach (Core.SvnLogEntry entry in log)
                    {
                        LogEntry cacheEntry = new LogEntry();
                        cacheEntry.Revision = entry.Revision;
                        cacheEntry.Author = entry.Author;
                        cacheEntry.Date = entry.Date;
                        cacheEntry.Message = entry.Message;
                        logCache.Add(cacheEntry);
                    }
                    IShowLogView view = oc.ShowLogController.GetView();
                    // The cache data carries the same revision count, so the view knows how many
                    // entries were requested.
                    view.Execute(oc.Data.DocumentContent.GetFullName(), new CacheData(logCache, showLogRevisionCount));
                    break;
                case CommonAutoRequest.NoRequest:
                    break;
                default:
                    // Any request value not listed above throws here, so new requests cannot be
                    // silently ignored.
                    throw new UnknownEnumValueException(request);
            }
        }

        // does not handle any exceptions, throws exceptions to higher handlers
        void ExecuteAuto<TResult>(Op operation, IAuto<TResult> auto, bool updateStatus)
            where TResult: struct
        {
            // A controller is created for each run over the shared document content and disposed
            // at the end of the using block.
            using (IDocumentController documentController = new DocumentController(oc.DocumentManager,
                                                                                    oc.WindowManager,
                                                                                    oc.Data.DocumentContent,
                                                                                    oc.EventSubscriber,
                                                                                    oc.Win32CachingWindowGetter))
            {
                // Kept so a change of document id during the run can be detected afterwards.
                DocumentId startDocumentId = documentController.GetDocumentId();
                try
                {
                    ExecuteAuto(operation, auto, documentController);
                }
                finally
                {
                    // The finally block runs on success, failure and cancel alike, so the status
                    // cache is always kept in step.
                    DocumentId endDocumentId = documentController.GetDocumentId();

                    // When the run moved the document, for example by saving it into the working
                    // copy, the old id's cache entry is dropped. A null start id means there was
                    // nothing cached to drop.
                    if (startDocumentId != endDocumentId && startDocumentId != null)
                    {
                        RemoveFromStatusCache(startDocumentId);
                    }

                    // Silent status runs skip this, otherwise UpdateStatusSub would call this
                    // method again without end.
                    if (updateStatus && operation != Op.UpdateStatusSilent)
                    {
                        UpdateStatusSub();
                    }

                    if (operation == Op.ConfirmReleaseLockIfLocked)
                    {
                        if (auto.IsSuccessResult)
                        {
                            // Happens before the controller is disposed, so a successful
                            // confirm-release-lock skips the controller's restore step.
                            documentController.SuppressRestore();
                        }
                    }
                }
            }
        }

        // does not handle any exceptions, throws exceptions to higher handlers
        void ExecuteAuto<TResult>(Op operation, IAuto<TResult> auto, IDocumentController documentController)
            where TResult : struct
        {
            // ExecuteStep advances the automaton and returns true while a request is waiting. Each
            // request is fully carried out before the next step, and an exception stops the loop.
            while (auto.ExecuteStep())
            {
                ProcessAutoRequest(operation, auto.CurrentRequest, documentController);
            }
        }

        private void RemoveFromStatusCache(DocumentId documentId)
        {
            // Removes only the given document's entry; other cached documents stay as they are.
            oc.Data.RibbonData.StatusCache.Remove(documentId);
        }

        // handles explisit user messages and errors
        void ExecuteAutoAndShowResult<TResult>(Op operation, IAuto<TResult> auto, bool updateStatus)
            where TResult : struct
        {
            // The result is shown only when the run did not throw, so exceptions reach the
            // caller's policy without a second message.
            ExecuteAuto(operation, auto, updateStatus);
            ShowAutoResult(operation, auto);
        }

        void ExecuteAutoAndShowOnlyErrorResult<TResult>(Op operation, IAuto<TResult> auto, bool updateStatus)
            where TResult : struct
        {
            ExecuteAuto(operation, auto, updateStatus);
            // Used by ShowLog, where the log view itself is the success output, so a success
            // message would be redundant.
            ShowAutoOnlyErrorResult(operation, auto);
        }

        // does not handle any exceptions, throws exceptions to higher handlers
        void ShowAutoResult<TResult>(Op operation, IAuto<TResult> auto)
            where TResult : struct
        {
            if (auto.IsSuccessResult)
            {
                // Success and failure texts both come from the operation and the automaton's final
                // result, shown as info or as a warning.
                uic.ShowInfo(AutoMH.GetMessage<TResult>(operation, auto.CurrentResult));
            }
            else
            {
                uic.ShowWarning(AutoMH.GetMessage<TResult>(operation, auto.CurrentResult));
            }
        }

        void ShowAutoOnlyErrorResult<TResult>(Op operation, IAuto<TResult> auto)
            where TResult : struct
        {
            if (auto.IsSuccessResult)
            {
                // On success the progress display is hidden and no message is shown.
                uic.HideProgress();
            }
            else
            {
                uic.ShowWarning(AutoMH.GetMessage<TResult>(operation, auto.CurrentResult));
            }
        }

        #endregion // Execution

        #region Merge From

        public void MergeFrom()
        {
            try
            {
                // Merging needs multi-editing to be allowed on the current document. Without it
                // the user is warned and nothing else happens.
                if (!oc.Data.DocumentContent.GetAllowMultiEditing())
                {
                    uic.ShowWarning(MH.GetMessage(Op.MergeFrom, Res.CannotPerform,
                        "This document could not be merged because of user multi editing option is not set. Try to turn on this option on the Review tab."));
                    return;
                }

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = PrirovanConfiguration.SupportedExcelFormatsForDialog;
                dialog.FilterIndex = 1;
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                dialog.RestoreDirectory = false;

                // Closing the dialog without OK is reported as a warning, not treated as an error.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    uic.ShowWarning(MH.GetMessage(Op.MergeFrom, Res.CannotPerform, "Operation cancelled by user."));
                    return;
                }
                // Alerts are disabled only around the merge and its messages.
                using (DisableAppAlerts d = new DisableAppAlerts(oc))
                {
                    string fileName = dialog.FileName;
                    try
                    {
                        // A COM failure is shown as an error with suggested solutions. Any other
                        // exception goes to the outer handler and the policy.
                        oc.DocumentManager.Merge(oc.Data.DocumentContent.GetDocumentId(), fileName);
                        uic.ShowInfo(MH.GetMessage(Op.MergeFrom, Res.Success, ""));                    
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        uic.ShowError(MH.GetMessage(Op.MergeFrom, Res.CannotPerform, "Possible reasons and solutions:\\line " +
                                                                            @"1. Please ensure that both documents are allowed to user multi editing. You can check this option on the Review tab.\line \line " +
                                                                            @"2. Merging of another file that is already open or has the same names as the current file is not supported. To merge a file copied from this document, you must first rename and close the copied file.\line \line " +
                                                                            @"3. You can also try to merge these documents on the contrary."));                    
                    }
                }
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.MergeFrom, ex))
                {
                    throw;
                }
            }        
        }

        #endregion

        #region Show Log
        public void ShowLog(ShowLogArgs e)
        {
            // Must be set before the automaton runs, because the SvnShowLog request reads this
            // field. No status refresh follows.
            showLogRevisionCount = e.Count;
            try
            {
                ExecuteAutoAndShowOnlyErrorResult(Op.ShowLog, autoFactory.CreateShowLogAuto(), false);
            }
            catch (Exception ex)
            {
                if (ep.HandleException(Op.ShowLog, ex))
                {
                    throw;
                }
            }
        }

        public bool Export(long revision)
        {
            try
            {
                string tempPathBase = System.IO.Path.GetTempPath();
                // Temp path plus "rev", the revision and a trailing dot. For example, a temp path
                // of "C:\Temp\" and revision 42 give "C:\Temp\rev42.", which is passed to the
                // export.
                string tmpDir = tempPathBase + "rev" + revision + @".";
                string exportedPath = ch.SvnExport(oc.Data.DocumentContent.GetFullName(), tmpDir, revision);
                // A null export path counts as failure and is shown as an internal error; the
                // current document is left unchanged.
                if (exportedPath == null)
                {
                    uic.ShowError("Internal error: revision could not be exported.");
                    return false;
                }

                IDocumentContent newDc = oc.DocumentManager.ReopenDocument(exportedPath);
                // On success the exported revision is opened and becomes the current document
                // content.
                oc.Data.SetDocumentContent(newDc);
                return true;
            }
            catch (Exception ex)
            {
                // Export failures go through the policy under Op.ShowLog. When the policy does not
                // rethrow, the method ends by returning false.
                if (ep.HandleException(Op.ShowLog, ex))
                {
                    throw;
                }
            }

            return false;
        }
        #endregion
    }
}
