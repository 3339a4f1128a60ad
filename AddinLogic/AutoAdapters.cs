/*
 * Adapts the open document and Subversion working-copy queries into the checker interfaces that
 * the operation state machines consult, and builds those machines. AutoCheckerService answers each
 * yes/no question either from the IDocumentContent it wraps or by asking ISvnInformationHelper
 * about the document's full path. AutoFactory reads the operation context's current document when
 * each Create method is called. It wraps that document in a fresh AutoCheckerService, typed as the
 * interface the machine needs, and pairs it with a driver for prompts, clipboard or lock actions
 * where the machine takes one. The checker stores no answers, so each call asks the document or
 * Subversion again.
 */
using System;
using Addin.Logic.Automata;
using Resources;
using Utils;
using Utils.Exceptions;

namespace Addin.Logic
{
    public partial class AutoCheckerService
        : ICommitChecker
        , IUpdateChecker
        , IRevertChecker
        , ICleanupChecker
        , ICopyLinkChecker
        , IResolveConflictsChecker
        , ILockChecker
        , IShowLogChecker
    {
        /// <summary>
        /// May be null, which HasAnyDocument reports. Some checks below throw
        /// InvalidOperationException on null, while others dereference it directly, so callers
        /// should test HasAnyDocument before those.
        /// </summary>
        private readonly IDocumentContent documentContent;
        private readonly ISvnInformationHelper sih;

        public AutoCheckerService(IDocumentContent content, ISvnInformationHelper sih)
        {
            documentContent = content;
            this.sih = sih;
        }

        public bool IsNewDocument()
        {
            if (documentContent == null)
            {
                throw new InvalidOperationException("Document content is null");
            }
            return documentContent.GetIsNewDocument();
        }

        /// <summary>
        /// A document opened by URL is answered with false without querying Subversion. Otherwise
        /// the answer is the properties-modified flag from the Subversion info for the document's
        /// full path.
        /// </summary>
        public bool ArePropertiesModified()
        {
            if (documentContent.GetIsOpenedByUrl())
            {
                return false;
            }
            var result = sih.SvnGetInfo(documentContent.GetFullName());
            return result.PropertiesModified;
        }

        public bool AllowMultiEditing()
        {
            if (documentContent == null)
            {
                throw new InvalidOperationException("AllowMultiEditing method could not be performed, because of document content is null");
            }
            return documentContent.GetAllowMultiEditing();
        }

        public bool HasAnyDocument()
        {
            return documentContent != null;
        }

        /// <summary>
        /// The unsaved-changes test runs first and short-circuits IsDocumentModified; it throws
        /// when there is no document.
        /// </summary>
        public bool HasDocumentAnyModifications()
        {
            return HasDocumentAnyUnsavedChanges() || IsDocumentModified();
        }

        public bool IsReadOnlyDocument()
        {
            if (documentContent == null)
            {
                throw new InvalidOperationException("IsReadOnlyDocument method could not be performed, because of document content is null");
            }
            return documentContent.GetIsReadOnly();
        }

        public bool HasDocumentAnyUnsavedChanges()
        {
            if (documentContent == null)
            {
                throw new InvalidOperationException("HasDocumentAnyUnsavedChanges method could not be performed, because of document content is null");
            }
            return documentContent.GetHasDocumentAnyUnsavedChanges();
        }

        /// <summary>
        /// Same URL guard as ArePropertiesModified, but the answer is whether the document's parent
        /// folder is under Subversion.
        /// </summary>
        public bool IsDocumentFolderUnderSvn()
        {
            if (documentContent.GetIsOpenedByUrl())
            {
                return false;
            }
            var result = sih.SvnGetInfo(documentContent.GetFullName());
            return result.IsParentFolderUnderSvn;
        }

        /// <summary>
        /// Unlike most checks here, this one accepts a missing document and returns false, so a
        /// state machine can call it before HasAnyDocument.
        /// </summary>
        public bool IsDocumentOpenedByUrl()
        {
            return documentContent != null && documentContent.GetIsOpenedByUrl();
        }

        /// <summary>
        /// The document's extension is looked up in the configured list of supported formats; there
        /// is no URL or null guard.
        /// </summary>
        public bool IsSupportedDocumentFormat()
        {
            return PrirovanConfiguration.SupportedFormats.Contains(documentContent.GetExtension());
        }

        /// <summary>
        /// No URL guard here: the Subversion info is requested for the full name whatever way the
        /// document was opened.
        /// </summary>
        public bool IsDocumentSvnLocked()
        {
            var result = sih.SvnGetInfo(documentContent.GetFullName());
            return result.IsFileLocked;
        }

        /// <summary>
        /// Documents opened by URL give false; otherwise the current needs-lock setting for the
        /// full path is asked of the Subversion helper.
        /// </summary>
        public bool IsSvnNeedsLock()
        {
            if (documentContent.GetIsOpenedByUrl())
            {
                return false;
            }
            return sih.SvnGetCurrentNeedsLock(documentContent.GetFullName());
        }

        /// <summary>
        /// The check is on the repository URI from the Subversion info, not on the document's own
        /// path, tested with FileSystemHelper.IsLocalPath.
        /// </summary>
        public bool IsLocalRepositoryDocument()
        {
            var result = sih.SvnGetInfo(documentContent.GetFullName());
            return Utils.FileSystem.FileSystemHelper.IsLocalPath(result.Uri);
        }

        /// <summary>
        /// URL documents pass at once, a document with no full name fails, an unsupported extension
        /// is an error rather than false, and an empty mime type from Subversion fails.
        /// </summary>
        public bool IsCorrectMimeType()
        {
            if (documentContent.GetIsOpenedByUrl())
            {
                return true;
            }
            string docFullName = documentContent.GetFullName();
            if (string.IsNullOrEmpty(docFullName))
                return false;

            string ext = documentContent.GetExtension();
            if (!PrirovanConfiguration.SupportedFormats.Contains(ext))
            {
                // Throwing here, instead of returning false, makes an unsupported format abort the
                // caller instead of being treated as a wrong mime type.
                throw new NotSupportedException(string.Format("Unsupported document format: '{0}'", ext));
            }
            string realMimeType = sih.SvnGetCurrentMimeType(documentContent.GetFullName());

            if (string.IsNullOrEmpty(realMimeType))
                return false;

            // The stored type passes if it equals the type expected for the extension, or if it is
            // any binary type; a stored binary type passes even when it differs from the
            // extension's type.
            string requiredMimeType = MimeTypeHelper.GetMimeTypeByFileExtension(ext);

            if (MimeTypeHelper.AreMimeTypesEqual(requiredMimeType, realMimeType) || MimeTypeHelper.IsMimeTypeOfBinary(realMimeType))
                return true;
            return false;
        }
    }

    /// <summary>
    /// Creates each operation's state machine from the operation context's current document, the
    /// shared Subversion helper and the user interaction controller.
    /// </summary>
    public class AutoFactory
    {
        private readonly IOperationContext oc;
        private readonly ISvnInformationHelper sih;
        private readonly IUserInteractionController uic;

        public AutoFactory(IOperationContext operationContext, ISvnInformationHelper sih, IUserInteractionController uic)
        {
            oc = operationContext;
            this.sih = sih;
            this.uic = uic;
        }

        /// <summary>
        /// Virtual, so a subclass can supply other checkers. Each call builds a new
        /// AutoCheckerService over the given content and casts it with as; if the service lacks
        /// TChecker the cast gives null and a DeveloperException names the type.
        /// </summary>
        public virtual TChecker CreateChecker<TChecker>(IDocumentContent content) where TChecker : class, IChecker
        {
            var sc = new AutoCheckerService(content, sih);
            var res = sc as TChecker;
            if (res == null)
                throw new DeveloperException("AutoCheckerService doesn't not implement type {0}.", typeof (TChecker));
            return res;
        }

        /// <summary>
        /// Returns null instead of throwing when no document is open, so a driver can still be
        /// built before the machine's own no-document check runs.
        /// </summary>
        private string SafeGetFullName()
        {
            if (oc.Data.DocumentContent != null) return oc.Data.DocumentContent.GetFullName();
            return null;
        }

        public CopyLinkAutoDriver CreateCopyLinkDriver(string docPath)
        {
            return new CopyLinkAutoDriver(docPath, sih, new SystemClipboard());
        }

        public RevertAutoDriver CreateRevertDriver()
        {
            return new RevertAutoDriver(uic);
        }

        internal AutoDriver CreateResolveConflictsDriver()
        {
            return new AutoDriver(uic);
        }

        /// <summary>
        /// The path and the checker both come from oc.Data.DocumentContent at this call, and both
        /// keep what they got, so a later change of the active document does not reach the returned
        /// machine.
        /// </summary>
        public IAuto<CopyLinkAuto.Result> CreateCopyLinkAuto()
        {
            var driver = CreateCopyLinkDriver(SafeGetFullName());
            var checker = CreateChecker<ICopyLinkChecker>(oc.Data.DocumentContent);
            return new CopyLinkAuto(checker, driver);
        }

        public IAuto<CommitAuto.Result> CreateCommitAuto()
        {
            var checker = CreateChecker<ICommitChecker>(oc.Data.DocumentContent);
            var driver = new CommitAutoDriver(uic);
            return new CommitAuto(checker, driver);
        }

        public IAuto<UpdateAuto.Result> CreateUpdateAuto()
        {
            var checker = CreateChecker<IUpdateChecker>(oc.Data.DocumentContent);
            var driver = CreateUpdateAutoDriver();
            return new UpdateAuto(checker, driver);
        }

        /// <summary>
        /// Unlike CreateUpdateAuto, the folder variant's driver also receives the context's status
        /// watcher.
        /// </summary>
        public IAuto<UpdateDocumentFolderAuto.Result> CreateUpdateDocumentFolderAuto()
        {
            var checker = CreateChecker<IUpdateChecker>(oc.Data.DocumentContent);
            var driver = new UpdateFolderAutoDriver(uic, oc.StatusWatcher);
            return new UpdateDocumentFolderAuto(checker, driver);
        }

        private AutoDriver CreateUpdateAutoDriver()
        {
            return new AutoDriver(uic);
        }

        /// <summary>
        /// Virtual, so a subclass can override it; useMultiEditingIfAllowed is handed to the
        /// machine unchanged.
        /// </summary>
        public virtual IAuto<ResolveConflictsAuto.Result> CreateResolveConflictsAuto(bool useMultiEditingIfAllowed)
        {
            var checker = CreateChecker<IResolveConflictsChecker>(oc.Data.DocumentContent);
            var driver = CreateResolveConflictsDriver();
            return new ResolveConflictsAuto(checker, driver, useMultiEditingIfAllowed);
        }

        public IAuto<RevertAuto.Result> CreateRevertAuto()
        {
            var checker = CreateChecker<IRevertChecker>(oc.Data.DocumentContent);
            var driver = CreateRevertDriver();
            return new RevertAuto(checker, driver);
        }

        /// <summary>
        /// Cleanup gets only a checker: as CleanupAuto shows, its work comes back as CurrentRequest
        /// values instead of driver calls.
        /// </summary>
        public IAuto<CleanupAuto.Result> CreateCleanupAuto()
        {
            var checker = CreateChecker<ICleanupChecker>(oc.Data.DocumentContent);
            return new CleanupAuto(checker);
        }

        /// <summary>
        /// Each lock machine gets its own LockAutoDriver bound to the document path at creation
        /// time, plus the shared controller and Subversion helper.
        /// </summary>
        public IAuto<GetLockAuto.Result> CreateGetLockAuto()
        {
            var checker = CreateChecker<ILockChecker>(oc.Data.DocumentContent);
            return new GetLockAuto(checker, new LockAutoDriver(SafeGetFullName(), uic, sih));
        }

        public IAuto<ReleaseLockAuto.Result> CreateReleaseLockAuto()
        {
            var checker = CreateChecker<ILockChecker>(oc.Data.DocumentContent);
            return new ReleaseLockAuto(checker, new LockAutoDriver(SafeGetFullName(), uic, sih));
        }

        public IAuto<ToggleNeedsLockAuto.Result> CreateToggleNeedsLockAuto()
        {
            var checker = CreateChecker<ILockChecker>(oc.Data.DocumentContent);
            return new ToggleNeedsLockAuto(checker, new LockAutoDriver(SafeGetFullName(), uic, sih));
        }

        /// <summary>
        /// Uses the lock checker although no driver is given; cacheDiskStatus is passed through to
        /// the machine.
        /// </summary>
        public IAuto<UpdateStatusAuto.Result> CreateUpdateStatusAuto(bool cacheDiskStatus)
        {
            var checker = CreateChecker<ILockChecker>(oc.Data.DocumentContent);
            return new UpdateStatusAuto(checker, cacheDiskStatus);
        }

        public IAuto<StealLockAuto.Result> CreateStealLockAuto()
        {
            var checker = CreateChecker<ILockChecker>(oc.Data.DocumentContent);
            return new StealLockAuto(checker, new LockAutoDriver(SafeGetFullName(), uic, sih));
        }

        public IAuto<ShowLogAuto.Result> CreateShowLogAuto()
        {
            var checker = CreateChecker<IShowLogChecker>(oc.Data.DocumentContent);
            return new ShowLogAuto(checker);
        }

        public IAuto<ConfirmReleaseLockCommitIfLockedChangedAuto.Result> CreateConfirmReleaseLockIfLockedAuto()
        {
            var checker = CreateChecker<ILockChecker>(oc.Data.DocumentContent);
            var driver = new ConfirmModifiedLockedAutoDriver(uic);
            return new ConfirmReleaseLockCommitIfLockedChangedAuto(checker, driver);
        }
    }
}
