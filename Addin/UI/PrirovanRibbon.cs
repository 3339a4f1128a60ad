/*
 * Serves as the Office ribbon callback object: it supplies the custom ribbon XML from an embedded
 * resource, answers the ribbon's queries for labels, tips, enabled and visible state and combo box
 * items, and runs version-control commands when buttons are clicked. Each click handler opens an
 * operation context from the application controller, runs one CommonAuto command, passes failures
 * to the exception policy and finally invalidates the ribbon so it queries its state again. A
 * five-second Windows Forms timer and the document open and new events refresh a status cache in
 * the background, and the status label and needs-lock toggle read from that cache. Init must run
 * before the click handlers, because it creates the exception policy and subscribes to document
 * events. Ribbon_Load must run before any callback that touches the ribbon pointer directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using Addin.Logic;
using Addin.Logic.UICommands;
using Addin.Resources;
using Addin.UI.Exceptions;
using Microsoft.Office.Core;
using Utils;
using Utils.FileSystem;
using Utils.Logging;
using Utils.Win32;
using Messages = Addin.Resources.MH;
using UIResources =Resources.UIResources;
namespace Addin.UI
{
	[ComVisible(true)]
	public class PrirovanRibbon : IDisposable, IPrirovanRibbonData, IRibbonExtensibility, IRibbonUiEx
	{
		/// <summary>
		/// Control ids the ribbon passes in control.Id; the callbacks below switch on these
		/// strings, so each must match an id in the embedded ribbon XML.
		/// </summary>
		private const string cbCommentsControlId = "cbComments";	
		private const string btnCommitControlId = "btnCommit";
		private const string btnUpdateControlId = "btnUpdate";
		private const string btnUpdateCurrentDocumentControlId = "btnUpdateCurrentDocument";
		private const string btnUpdateDocumentFolderControlId = "btnUpdateDocumentFolder";
		private const string btnUpdateWorkingCopyControlId = "btnUpdateWorkingCopy";
		private const string btnRevertControlId = "btnRevert";
		private const string btnShowLogControlId = "btnShowLog";
		private const string btnCleanupControlId = "btnCleanup";
		private const string lblCommentsControlId = "lblComments";
		private const string btnSendFeedbackControlId = "btnSendFeedback";
		private const string vstoGroupOfTestCommandsControlId = "vstoGroupOfTestCommands";
		private const string btnRegisterControlId = "btnRegister";
		private const string btnAboutControlId = "btnAbout";
		private const string btnCopyLinkControlId = "btnCopyLink";
		private const string btnGetLockControlId = "btnGetLock";
		private const string btnReleaseLockControlId = "btnReleaseLock";
		private const string btnToggleNeedsLockControlId = "btnToggleNeedsLock";
		private const string editStatusControlId = "edStatus";
		
		/// <summary>
		/// Exception policy used by every user-facing catch block; it is assigned only in Init and
		/// released in Dispose.
		/// </summary>
		private PrirovanRibbonAndTaskpaneExceptionPolicy rep;

		protected IShowLogController showLogController;
		/// <summary>
		/// Per-document status records filled by the silent status refresh and read by
		/// GetCachedSvnStatus through the StatusCache property.
		/// </summary>
		private StatusCache statusCache = new StatusCache();

		public IStatusCache StatusCache
		{
			get { return statusCache; }
		}
		
		// other fields:
		private IApplicationController applicationController;
		/// <summary>
		/// Drives the periodic silent status refresh. Handlers stop it while they work and restart
		/// it in finally, so the 5000 ms interval counts from the end of each refresh.
		/// </summary>
		private System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();
		
		/// <summary>
		/// Commit message history for the comments combo box. Index 0 is always the default display
		/// text added by the constructor, because AddComments only appends and nothing removes
		/// entries.
		/// </summary>
		private readonly List<string> commentList;
		/// <summary>
		/// Current text of the comments combo box. It stays null until OnText or OnChange sets it.
		/// </summary>
		private string comment;
		/// <summary>
		/// The needs-lock value the toggle button was last refreshed for. It starts false, so the
		/// first cache hit with NeedsLock true triggers one refresh.
		/// </summary>
		private bool shownNeedsLock;

		/// <summary>
		/// Wrapped IRibbonUI handed over in Ribbon_Load; it stays null until then and is disposed
		/// in Dispose.
		/// </summary>
		private ComPtr<IRibbonUI> ribbon;

		/// <summary>
		/// Seeds the combo history and starts the timer at once, so ticks can begin before Init has
		/// wired up the controller and events.
		/// </summary>
		public PrirovanRibbon()
		{
			commentList = new List<string>();
			commentList.Add(UIResources.CommitMessageDefaultToDisplay);
			statusTimer.Interval = 5000;
			statusTimer.Tick += OnStatusTimerTick;
			statusTimer.Start();
		}

		/// <summary>
		/// Chains to the parameterless constructor for the list and timer setup. It does not create
		/// the exception policy or subscribe to events; Init does both.
		/// </summary>
		public PrirovanRibbon(IApplicationController applicationController)
			: this()
		{
			if (applicationController == null)
				throw new ArgumentNullException("applicationController");

			this.applicationController = applicationController;
		}

		/// <summary>
		/// Creates the exception policy, replaces any controller given to the constructor, and then
		/// subscribes to document events. Subscribing last means the handlers find rep and the
		/// controller already in place.
		/// </summary>
		protected void Init(IUserInteractionController uic, IApplicationWrapper application, IApplicationController ac, IShowLogController showLogController)
		{
			rep = new PrirovanRibbonAndTaskpaneExceptionPolicy(uic, application);
			applicationController = ac;
			this.showLogController = showLogController;
			SubscribeToApplicationEvents();
		}

		#region application events

		/// <summary>
		/// Starts the timer again after subscribing; on a timer that is already running this has no
		/// further effect.
		/// </summary>
		private void SubscribeToApplicationEvents()
		{
			applicationController.DocumentNew += OnDocumentNew;
			applicationController.DocumentOpen += OnDocumentOpen;
			applicationController.WindowActivate += OnWindowActivate;
			applicationController.DocumentBeforeSave += OnDocumentBeforeSave;
			applicationController.DocumentBeforeClose += OnDocumentBeforeClose;
			statusTimer.Start();
		}
		
		/// <summary>
		/// Stops the timer before detaching, so no tick starts a refresh while Dispose goes on to
		/// dispose the controller.
		/// </summary>
		private void UnSubscribeToApplicationEvents()
		{
			statusTimer.Stop();
			applicationController.DocumentNew -= OnDocumentNew;
			applicationController.DocumentOpen -= OnDocumentOpen;
			applicationController.WindowActivate -= OnWindowActivate;
			applicationController.DocumentBeforeSave -= OnDocumentBeforeSave;
			applicationController.DocumentBeforeClose -= OnDocumentBeforeClose;
		}
		
		#endregion

		#region implement ribbon buttons
		
		/// <summary>
		/// All licensed click handlers follow this pattern. The nested using statements dispose the
		/// blocking context before the operation context. A failure to open the context, such as a
		/// license check, lands in the same catch as a failure in the command. The finally block
		/// invalidates the whole ribbon even after an error, so labels and the status text are
		/// fetched again.
		/// </summary>
		public void OnUpdateClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.Update);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.Autodetect)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate {
					          	CommonAuto.Create(oc).Update();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.Update, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		/// <summary>
		/// Same pattern as the update button, but the operation is rooted at the folder of the
		/// current document rather than autodetected.
		/// </summary>
		public void OnUpdateDocumentFolderClick(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.Update);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.DocumentFolder)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate {
					          	CommonAuto.Create(oc).UpdateDocumentFolder();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.UpdateDocumentFolder, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		public void OnRevertClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.Revert);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.Autodetect)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate {
					          	CommonAuto.Create(oc).Revert();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.Revert, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}
		
		/// <summary>
		/// The only handler that passes showLogController to the context; that field is set only by
		/// Init. At most Constants.ShowLogEntriesDefaultCount entries are requested.
		/// </summary>
		public void OnShowLogClick(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.ShowLog);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, showLogController, new OpSettings(OpRoot.Autodetect)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate {
					          	CommonAuto.Create(oc).ShowLog(new ShowLogArgs(Constants.ShowLogEntriesDefaultCount));
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.ShowLog, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		/// <summary>
		/// Cleanup is rooted at the document folder, like the folder update and commit.
		/// </summary>
		public void OnCleanupClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.Cleanup);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.DocumentFolder)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate { 
					          	CommonAuto.Create(oc).Cleanup();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.Cleanup, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		/// <summary>
		/// Opens an unlicensed context and runs the command directly, without the blocking
		/// user-interaction wrapper used by the licensed commands.
		/// </summary>
		public void OnMergeFrom(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.MergeFrom);
				using (IOperationContext oc = applicationController.OpenOperationContext(this, new OpSettings(OpRoot.Autodetect)))
					CommonAuto.Create(oc).MergeFrom();
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.MergeFrom, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		/// <summary>
		/// Uses OpRoot.None, so no document or folder root is resolved for this command.
		/// </summary>
		public void OnSendFeedbackClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.SendFeedback);
				using (IOperationContext oc = applicationController.OpenOperationContext(this, new OpSettings(OpRoot.None)))
					CommonAuto.Create(oc).SendFeedback();
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.SendFeedback, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		public void OnRegisterClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.Register);
				using (IOperationContext oc = applicationController.OpenOperationContext(this, new OpSettings(OpRoot.None)))
					CommonAuto.Create(oc).Register();
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.Register, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		public void OnAboutClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.About);
				using (IOperationContext oc = applicationController.OpenOperationContext(this, new OpSettings(OpRoot.None)))
					CommonAuto.Create(oc).About();
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.About, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		/// <summary>
		/// Commit runs on the document folder root inside the blocking wrapper; the combo box text
		/// is offered to callers through UserCommitMessage.
		/// </summary>
		public void OnCommitClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.Commit);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.DocumentFolder)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate { 
					          	CommonAuto.Create(oc).Commit();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.Commit, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		/// <summary>
		/// Licensed but not wrapped in a blocking interaction context, unlike the other licensed
		/// commands.
		/// </summary>
		public void OnCopyLinkClick2(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.CopyLink);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.Autodetect)))
					CommonAuto.Create(oc).CopyLink();
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.CopyLink, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		public void OnGetLockClick(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.GetLock);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.Autodetect)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate { 
					          	CommonAuto.Create(oc).GetLock();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.GetLock, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}

		public void OnReleaseLockClick(IRibbonControl control)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.ReleaseLock);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.Autodetect)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate {
					          	CommonAuto.Create(oc).ReleaseLock();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.ReleaseLock, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}
		
		/// <summary>
		/// After the command runs, the final Invalidate makes the ribbon call OnGetPressed, which
		/// reads the pressed state from the status cache.
		/// </summary>
		public void OnToggleNeedsLockClick(IRibbonControl control, bool toggle)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.ToggleNeedsLock);
				using (IOperationContext oc = applicationController.OpenLicensedOperationContext(this, new OpSettings(OpRoot.Autodetect)))
				using (IUserInteractionContext e = new BlockingUserInteractionContext(oc))
					e.Execute(delegate {
					          	CommonAuto.Create(oc).ToggleNeedsLock();
					          });
			}
			catch (Exception e)
			{
				rep.HandleException(Messages.Op.ToggleNeedsLock, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
				Invalidate();
			}
		}


		
		// implement logic ribbon callbacks
		
		private void UpdateSvnStatusSilent(bool cacheDiskStatus)
		{
			// Background refresh used by the timer, document events and Ribbon_Load. The timer
			// passes true and the others pass false. When the license is invalid it returns before
			// opening any context. Errors are only logged, never shown to the user, because nobody
			// clicked anything.
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by logic.", Messages.Op.UpdateStatusSilent);
				if (!applicationController.IsLicensed())
				{
					Logger.WriteInfoFormat(LogSource.UI, "License is not valid.");
					return;
				}
				using (IOperationContext oc = applicationController.OpenBackgroundOperationContext(this))
					CommonAuto.CreateSilent(oc).UpdateStatusSilent(cacheDiskStatus);
			}
			catch (Exception e)
			{
				Logger.WriteErrorFormat(LogSource.UI, "Expected exception during '{0}': {1}", Messages.Op.UpdateStatusSilent, e);
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
			}
		}
		
		/// <summary>
		/// The out parameter is assigned on every path: an invalid license or any exception sets it
		/// to false. As a result, a failure never blocks closing the document.
		/// </summary>
		private void ConfirmReleaseLockCommitIfLockedChanged(out bool cancel)
		{
			try
			{
				Logger.WriteInfoFormat(LogSource.UI, "Operation '{0}' has been executed by user.", Messages.Op.ConfirmReleaseLockIfLocked);
				
				if (!applicationController.IsLicensed())
				{
					Logger.WriteInfoFormat(LogSource.UI, "License is not valid.");
					cancel = false;
					return;
				}

				using (IOperationContext oc = applicationController.OpenOperationContext(this, new OpSettings(OpRoot.Autodetect)))
				{
					// Only the ErrorCancelClosing result cancels the close. Every other result
					// lets the document close.
					cancel = CommonAuto.Create(oc).ConfirmReleaseLockIfLocked() == Logic.Automata.ConfirmReleaseLockCommitIfLockedChangedAuto.Result.ErrorCancelClosing;
					if (cancel)
					{
						oc.Uic.ShowInfo("Document closing has been cancelled.");
					}
				}
			}
			catch (Exception e)
			{
				Logger.WriteErrorFormat(LogSource.UI, "Expected exception during '{0}': {1}", Messages.Op.ReleaseLock, e);
				cancel = false;
			}
			finally
			{
				Logger.WriteInfoFormat(LogSource.UI, "Execution complete.");
			}
		}

		/// <summary>
		/// Deletes the temporary copy of the current document, if there is one. Each missing piece
		/// (no data, no content, no temp id) ends the method quietly. Exceptions are logged as
		/// warnings so the close sequence that calls this can continue.
		/// </summary>
		private void RemoveTemporaryFiles(object sender)
		{
			try
			{
				using (IOperationContext oc = applicationController.OpenBackgroundOperationContext(this))
				{
					if (oc.Data == null || oc.Data.DocumentContent == null)
						return;
					DocumentId tempId = oc.Data.DocumentContent.GetTempDocumentId();
					if (tempId == null)
						return;
					// remove temp files
					FileSystemHelper.TryRemoveFile(tempId.Value);
				}
			}
			catch (Exception e)
			{
				Logger.WriteWarning(LogSource.FileSystem, e.ToString());
			}
		}

		#endregion
		
		/// <summary>
		/// Handlers for repurposed built-in Word commands. Setting cancelDefault to false lets Word
		/// run its own command, so the only added effect is a ribbon refresh. The other built-in
		/// command handlers below behave the same way.
		/// </summary>
		public void OnWordFileSaveClick(IRibbonControl control, ref bool cancelDefault)
		{
			cancelDefault = false;
			Invalidate();
		}

		public void OnWordFileSaveAsClick(IRibbonControl control, ref bool cancelDefault)
		{
			cancelDefault = false;
			Invalidate();
		}

		public void OnWordFileCloseClick(IRibbonControl control, ref bool cancelDefault)
		{
			cancelDefault = false;
			Invalidate();
		}

		public void OnWordFileSaveAsCurrentFileFormatClick(IRibbonControl control, ref bool cancelDefault)
		{
			cancelDefault = false;
			Invalidate();
		}

		public void OnWordFileOpenClick(IRibbonControl control, ref bool cancelDefault)
		{
			cancelDefault = false;
			Invalidate();
		}
		
		public void OnWordFileExitClick(IRibbonControl control, ref bool cancelDefault)
		{
			cancelDefault = false;
			Invalidate();
		}

		#region attached events

		/// <summary>
		/// Switching windows changes the current document, so all status-dependent labels are
		/// queried again.
		/// </summary>
		private void OnWindowActivate(object sender, EventArgs e)
		{
			Invalidate();
		}

		
		/// <summary>
		/// Stopping the timer keeps a tick from starting a second refresh while this one runs.
		/// Restarting in finally gives the next tick a full interval after this refresh, even if
		/// the refresh throws.
		/// </summary>
		private void OnDocumentOpen(object sender, EventArgs e)
		{
			statusTimer.Stop();
			try
			{
				UpdateSvnStatusSilent(false);
			}
			finally
			{
				statusTimer.Start();
				Invalidate();
			}
		}

		/// <summary>
		/// Same sequence as document open, with a non-cached disk status refresh.
		/// </summary>
		private void OnDocumentNew(object sender, EventArgs e)
		{
			statusTimer.Stop();
			try
			{
				UpdateSvnStatusSilent(false);
			}
			finally
			{
				statusTimer.Start();
				Invalidate();
			}
		}
		
		private void OnDocumentChanged(object sender, EventArgs e)
		{ }
		
		private void OnDocumentBeforeSave(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// The ref flag is handed on as out, so its value comes only from the lock confirmation.
		/// Temporary files are removed in finally, and this happens even when the close was
		/// cancelled.
		/// </summary>
		private void OnDocumentBeforeClose(object sender, ref bool cancel)
		{
			statusTimer.Stop();
			try
			{
				ConfirmReleaseLockCommitIfLockedChanged(out cancel);
			}
			finally
			{
				statusTimer.Start();
				RemoveTemporaryFiles(sender);
			}
		}
		
		/// <summary>
		/// The timer refresh passes true, unlike the event-driven refreshes.
		/// </summary>
		private void OnStatusTimerTick(object sender, EventArgs e)
		{
			statusTimer.Stop();
			try
			{
				UpdateSvnStatusSilent(true);
			}
			finally
			{
				statusTimer.Start();
				Invalidate();
			}
		}
		
		#endregion
		
		#region IRibbonUiEx Member

		#region general stuff

		/// <summary>
		/// Returns a boxed bool; on an unexpected error the control stays enabled.
		/// </summary>
		public object GetEnabled(IRibbonControl control)
		{
			try
			{
				if (control.Id == editStatusControlId)
					// never enabled; works as a read-only label
					return false;
				// always enabled otherwise
				return true;
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return true;
			}
		}

		public object GetVisible(IRibbonControl control)
		{
			// hide visible-flag on some controls; they're for test purposes only
			switch (control.Id)
			{
				case vstoGroupOfTestCommandsControlId:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// An id without a case falls to the default branch, and its ArgumentOutOfRangeException is
		/// caught and handled, so that control shows Messages.Error. The status text comes from the
		/// cache. For example, DiskStatus Normal with ModifiedInMemory true is shown as Modified.
		/// Reading the cache may also invalidate the toggle button.
		/// </summary>
		public object OnGetLabel(IRibbonControl control)
		{
			try
			{
				switch (control.Id)
				{
				case lblCommentsControlId:
					return UIResources.CommitLabelText;
				case btnCommitControlId:
					return UIResources.CommitButtonTitle;
				case btnUpdateControlId:
					return UIResources.UpdateButtonTitle;
				case btnUpdateCurrentDocumentControlId:
					return "Update Current Document";
				case btnUpdateDocumentFolderControlId:
					return "Update Document Folder";
				case btnUpdateWorkingCopyControlId:
					return "Update Working Copy";
				case btnRevertControlId:
					return UIResources.RevertButtonTitle;
				case btnShowLogControlId:
					return "Show Log";
				case btnCleanupControlId:
					return UIResources.CleanupButtonTitle;
				case btnSendFeedbackControlId:
					return UIResources.SendFeedbackButtonTitle;
				case btnAboutControlId:
					return string.Format(UIResources.AboutButtonTitle, "SolbeRa");
				case btnCopyLinkControlId:
					return UIResources.CopyLinkButtonTitle;
				case btnRegisterControlId:
					return UIResources.RegisterButtonTitle;
				case btnGetLockControlId:
					return UIResources.GetLockButtonTitle;
				case btnReleaseLockControlId:
					return UIResources.ReleaseLockButtonTitle;
				case btnToggleNeedsLockControlId:
					return UIResources.ToggleNeedsLockButtonTitle;
				case editStatusControlId:
					return string.Format(UIResources.StatusFormatStringLabel, GetTextForEnum(GetCachedSvnStatus()));
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return Messages.Error;
			}
		}

		/// <summary>
		/// Covers cbComments but not lblComments, while OnGetLabel does the reverse, so each
		/// callback only suits the controls it lists. The plain update and current-document update
		/// share one supertip.
		/// </summary>
		public object OnGetSupertip(IRibbonControl control)
		{
			try
			{
				switch (control.Id)
				{
				case cbCommentsControlId:
					return UIResources.CommitMessageSupertip;
				case btnCommitControlId:
					return UIResources.CommitButtonSupertip;
				case btnUpdateControlId:
				case btnUpdateCurrentDocumentControlId:
					return UIResources.UpdateButtonSupertip;
				case btnUpdateDocumentFolderControlId:
					return "Update Document Folder";
				case btnUpdateWorkingCopyControlId:
					return "Update Working Copy";
				case btnRevertControlId:
					return UIResources.RevertButtonSupertip;
				case btnShowLogControlId:
					return "Show Log";
				case btnCleanupControlId:
					return UIResources.CleanupButtonSupertip;
				case btnSendFeedbackControlId:
					return UIResources.SendFeedbackButtonSupertip;
				case btnAboutControlId:
					return string.Format(UIResources.AboutButtonSupertip, "SolbeRa");
				case btnCopyLinkControlId:
					return UIResources.CopyLinkButtonSupertip;
				case btnRegisterControlId:
					return UIResources.RegisterButtonSupertip;
				case btnGetLockControlId:
					return UIResources.GetLockButtonSupertip;
				case btnReleaseLockControlId:
					return UIResources.ReleaseLockButtonSupertip;
				case btnToggleNeedsLockControlId:
					return UIResources.ToggleNeedsLockButtonSupertip;
				case editStatusControlId:
					return UIResources.StatusSupertip;
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return Messages.Error;
			}
		}

		/// <summary>
		/// Same id coverage as the supertip callback, with the same fallback to Messages.Error for
		/// unknown ids.
		/// </summary>
		public object OnGetScreentip(IRibbonControl control)
		{
			try
			{
				switch (control.Id)
				{
				case cbCommentsControlId:
					return UIResources.CommitMessageScreentip;
				case btnCommitControlId:
					return UIResources.CommitButtonScreentip;
				case btnUpdateControlId:
				case btnUpdateCurrentDocumentControlId:
					return UIResources.UpdateButtonScreentip;
				case btnUpdateDocumentFolderControlId:
					return "Updates folder where current document is located";
				case btnUpdateWorkingCopyControlId:
					return "Updates entire working copy";
				case btnRevertControlId:
					return UIResources.RevertButtonScreentip;
				case btnShowLogControlId:
					return "Shows the Subversion log messages for a set of revision(s)";
				case btnCleanupControlId:
					return UIResources.CleanupButtonScreentip;
				case btnSendFeedbackControlId:
					return UIResources.SendFeedbackButtonScreentip;
				case btnAboutControlId:
					return string.Format(UIResources.AboutButtonScreentip, "SolbeRa");
				case btnCopyLinkControlId:
					return UIResources.CopyLinkButtonScreentip;
				case btnRegisterControlId:
					return UIResources.RegisterButtonScreentip;
				case btnGetLockControlId:
					return UIResources.GetLockButtonScreentip;
				case btnReleaseLockControlId:
					return UIResources.ReleaseLockButtonScreentip;
				case btnToggleNeedsLockControlId:
					return UIResources.ToggleNeedsLockButtonScreentip;
				case editStatusControlId:
					return UIResources.StatusScreentip;
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return Messages.Error;
			}
		}

		#endregion

		#region combobox stuff
		/// <summary>
		/// Returns at least 1, because the constructor seeds the history with the default text.
		/// </summary>
		public object OnGetItemCount(IRibbonControl control)
		{
			try
			{
				switch (control.Id)
				{
				case cbCommentsControlId:
					return commentList.Count;
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return 0;
			}
		}

		/// <summary>
		/// An index outside the list makes the List indexer throw ArgumentOutOfRangeException,
		/// which the same catch turns into Messages.Error.
		/// </summary>
		public object OnGetItemLabel(IRibbonControl control, int index)
		{
			try
			{
				switch (control.Id)
				{
				case cbCommentsControlId:
					return commentList[index];
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return Messages.Error;
			}
		}

		
		/// <summary>
		/// Stores whatever the user typed and invalidates only the commit button. This goes through
		/// ribbon.Ptr without a null check, so it relies on Ribbon_Load having run.
		/// </summary>
		public object OnChange(IRibbonControl control, string newText)
		{
			try
			{
				switch (control.Id)
				{
				case cbCommentsControlId:
					comment = newText;
					ribbon.Ptr.InvalidateControl(btnCommitControlId);
					return comment;
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return Messages.Error;
			}
		}

		/// <summary>
		/// Returns a plain bool rather than a boxed object, and returns false (not pressed) when
		/// anything fails.
		/// </summary>
		public bool OnGetPressed(IRibbonControl control)
		{
			try
			{
				
				switch (control.Id)
				{
				case btnToggleNeedsLockControlId:
					return GetCachedSvnStatus().NeedsLock;
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return false;
			}
		}
		
		/// <summary>
		/// Null or empty text is replaced by the default display text at index 0, which
		/// UserCommitMessage later maps back to null.
		/// </summary>
		public object OnText(IRibbonControl control)
		{
			try
			{
				switch (control.Id)
				{
				case cbCommentsControlId:
					if (string.IsNullOrEmpty(comment))
					{
						comment = commentList[0];
					}
					return comment;
				default:
					throw new ArgumentOutOfRangeException("control");
				}
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
				return Messages.Error;
			}
		}
		#endregion
		#endregion

		// status cache
		
		/// <summary>
		/// Obtains document status and file lock status from current in-memory SVN status cache.
		/// </summary>
		/// <remarks>
		/// Cache status is updated in timed intervals.
		/// </remarks>
		private DocumentStatus GetCachedSvnStatus()
		{
			// Any missing piece gives a default DocumentStatus: no document content, an empty
			// document id, or no cache record. The document id is used without a null check.
			using (IOperationContext oc = applicationController.OpenBackgroundOperationContext(this))
			{
				if (oc.Data.DocumentContent == null)
					return new DocumentStatus();
				DocumentId docid = oc.Data.DocumentContent.GetDocumentId();
				if (string.IsNullOrEmpty(docid.Value))
					return new DocumentStatus();
				bool found;
				// A lookup with an out flag; the returned value is only used when found is true.
				DocumentStatus retval = StatusCache.TryGetValue(docid, out found);
				if (found)
				{
					// On a cache hit with another needs-lock flag than the toggle control last
					// showed, it is invalidated so its pressed state is fetched again; an unchanged
					// flag asks for no refresh, else each query would start the next.
					if (retval.NeedsLock != shownNeedsLock)
					{
						shownNeedsLock = retval.NeedsLock;
						ribbon.Ptr.InvalidateControl(btnToggleNeedsLockControlId);
					}
					return retval;
				}
				Logger.WriteLine(LogSource.UI, LogCategory.Info,
				                 string.Format("Status cache contains no record for document '{0}'.", docid.Value));
				return new DocumentStatus();
			}
		}
		
		/// <summary>
		/// An in-memory modification overrides the Normal and PropertiesModified disk states and
		/// shows as Modified. An enum value without a case throws, and OnGetLabel catches that.
		/// </summary>
		private object GetTextForEnum(DocumentStatus status)
		{
			switch (status.DiskStatus)
			{
				case DocumentStatus.DiskStatusEnum.Unknown:
					return "Not Available";
				case DocumentStatus.DiskStatusEnum.Unversioned:
					return "Unversioned";
				case DocumentStatus.DiskStatusEnum.Normal:
					if (status.ModifiedInMemory)
						return "Modified";
					return "Normal";
				case DocumentStatus.DiskStatusEnum.Modified:
					return "Modified";
				case DocumentStatus.DiskStatusEnum.PropertiesModified:
					if (status.ModifiedInMemory)
						return "Modified";
					return "Props Modified";
				case DocumentStatus.DiskStatusEnum.Locked:
					return "Locked";
				case DocumentStatus.DiskStatusEnum.Conflicted:
					return "Conflicted";
				case DocumentStatus.DiskStatusEnum.NeedsCleanup:
					return "Needs Cleanup";
				case DocumentStatus.DiskStatusEnum.NoDocument:
					return "No Document";
				case DocumentStatus.DiskStatusEnum.UnsupportedDocFormat:
					return "Unsupported";
				default:
					throw new ArgumentOutOfRangeException("status");
			}
		}
		
		#region IDisposable Member
		
		/// <summary>
		/// Detaches events, which also stops the timer, before disposing the controller. Each field
		/// is set to null after release, so a second call does nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (applicationController != null)
			{
				UnSubscribeToApplicationEvents();
			}
			if (rep != null)
			{
				rep.Dispose();
				rep = null;
			}
			if (applicationController != null)
			{
				applicationController.Dispose();
				applicationController = null;
			}
			if (ribbon != null)
			{
				ribbon.Dispose();
				ribbon = null;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Maps both null and the default display text to null, so commands see no message unless
		/// the user typed one. An empty string set through OnChange is returned unchanged.
		/// </summary>
		public string UserCommitMessage
		{
			get
			{
				if (comment == null) return null;
				if (comment.Equals(UIResources.CommitMessageDefaultToDisplay))
					return null;
				return comment;
			}
		}
		/// <summary>
		/// Adds the current message to the history; the combo box shows it the next time the ribbon
		/// asks for item count and labels.
		/// </summary>
		public void ApplyCurrentUserCommitMessage()
		{
			AddComments(UserCommitMessage);
		}
		
		/// <summary>
		/// Skips null, the default display text and exact duplicates (compared with ordinal,
		/// case-sensitive string equality), so the history holds each distinct message once.
		/// </summary>
		private void AddComments(string comments)
		{
			if ((comments != null) && !(comments.Equals(UIResources.CommitMessageDefaultToDisplay)) && !commentList.Contains(comments))
			{
				commentList.Add(comments);
			}
		}
		
		#region IRibbonExtensibility Member
		
		/// <summary>
		/// Loads the ribbon XML embedded under this resource name in the add-in assembly. A missing
		/// or empty resource raises RibbonInitializationException, which is handled, and the method
		/// returns null.
		/// </summary>
		public string GetCustomUI(string ribbonId)
		{
			try
			{
				string xml = ResourceHelper.GetResourceText("Addin.UI.PrirovanRibbon.xml", Assembly.GetAssembly(typeof(PrirovanRibbon)));
				if (string.IsNullOrEmpty(xml))
					throw new RibbonInitializationException("Ribbon ui could not be found: Addin.UI.PrirovanRibbon.xml");
				return xml;
			}
			catch (Exception ex)
			{
				rep.HandleException(Messages.Op.RibbonEvent, ex);
			}
			return null;
		}
				
		#endregion

		
		#region IPrirovanRibbon Member
		
		/// <summary>
		/// Does nothing until Ribbon_Load has stored the ribbon; afterwards every dynamic callback
		/// is queried again.
		/// </summary>
		public void Invalidate()
		{
			if (ribbon != null && ribbon.Ptr != null)
				ribbon.Ptr.Invalidate();
		}

		public void InvalidateControl(string controlId)
		{
			if (ribbon != null && ribbon.Ptr != null)
				ribbon.Ptr.InvalidateControl(controlId);
		}
		
		#endregion

		/// <summary>
		/// Keeps the ribbon pointer for later invalidation and runs one silent refresh, so the
		/// first status label query can find a cache record.
		/// </summary>
		public void Ribbon_Load(IRibbonUI ribbonUi)
		{
			ribbon = new ComPtr<IRibbonUI>(ribbonUi); 
			UpdateSvnStatusSilent(false);
		}

	}
}
