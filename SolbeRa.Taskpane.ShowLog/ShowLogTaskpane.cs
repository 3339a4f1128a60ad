/*
 * A COM-visible WinForms task pane that shows the revision log of the active document and keeps
 * log data per document in a cache keyed by the document's full name. After construction, Init
 * must be called to set up the exception policy, the controllers and the window-activation
 * subscription, because every handler relies on them. Execute stores new data and displays it, and
 * window activation redisplays the cached entries for whichever document is now active. The
 * refresh, next-revisions and open-revision requests from the embedded log control each open an
 * operation context, run inside a blocking interaction context, and pass failures to the exception
 * policy. All UI changes go through InvokeInternal.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.UICommands;
using Addin.Logic.Views;
using Addin.Resources;
using Addin.UI;
using Addin.UI.Controls;
using Utils;
using Utils.Logging;
using Action = Utils.Action;
using Op = Addin.Resources.MH.Op;
using Res = Addin.Resources.MH.Res;

namespace SolbeRa.Taskpane.ShowLog
{
	[ProgId( "SolbeRa.Taskpane.ShowLog" )]
	[Guid( "5b64fec8-8643-42ae-b007-54bb561277d5" )]
	[ComVisible( true )]
	public class ShowLogTaskpane : UserControl, IPrirovanTaskpane, IDisposable, IShowLogView, IView, IPrirovanTaskpaneData
	{
		/// <summary>
		/// Maps a document full name to its log data; written by Execute and Increment and read on
		/// window activation, refresh and next-revisions requests.
		/// </summary>
		private readonly CacheDataManager cache;
		/// <summary>
		/// Created in Init and disposed in Dispose; every event handler sends caught exceptions
		/// here.
		/// </summary>
		private PrirovanRibbonAndTaskpaneExceptionPolicy tep;
		private IApplicationController applicationController;
		private IShowLogController showLogController;

		/****************************************************************************/

		public ShowLogTaskpane()
		{
			// Must run before the event wiring below, because this is where showLog is created.
			InitializeComponent();

			cache = new CacheDataManager();

			showLog.ShowHeader = true;
			showLog.DocumentOpenedFromSelectedRevision += OnDocumentOpenedFromSelectedRevision;
			showLog.RefreshRequest += OnRefreshRequest;
			showLog.NextRevisionsRequest += OnNextRevisionsRequest;
		}

		/****************************************************************************/

		public void Init( IUserInteractionController uic, IApplicationWrapper application,
			IApplicationController ac, IShowLogController slc )
		{
			tep = new PrirovanRibbonAndTaskpaneExceptionPolicy( uic, application );
			applicationController = ac;
			showLogController = slc;

			// Subscribing last ensures the controller and policy fields are already set when the
			// first WindowActivate arrives.
			SubscribeToApplicationEvents();
		}

		/****************************************************************************/

		private void SubscribeToApplicationEvents()
		{
			applicationController.WindowActivate += OnAppWindowActivate;
		}

		/****************************************************************************/

		private void UnSubscribeToApplicationEvents()
		{
			applicationController.WindowActivate -= OnAppWindowActivate;
		}

		/****************************************************************************/

		public new void Dispose()
		{
			// The new Dispose runs base disposal first, then detaches from the application
			// controller so its WindowActivate event no longer calls back into this pane.
			base.Dispose();

			if ( applicationController != null )
			{
				UnSubscribeToApplicationEvents();
			}

			if ( tep != null )
			{
				tep.Dispose();
				tep = null;
			}

			applicationController = null;
		}

		/****************************************************************************/

		private void OnAppWindowActivate( object sender, EventArgs e )
		{
			try
			{
				Logger.WriteInfoFormat( LogSource.UI, "Operation '{0}' has been executed by user.", Op.ShowLog );

				// A background context is used only to learn the active document's full name;
				// nothing is requested, only the cache is consulted.
				using ( IOperationContext context = applicationController.OpenBackgroundOperationContext( this, showLogController ) )
				{
					UpdateFromCache( context.Data.DocumentContent.GetFullName() );
				}
			}
			catch ( Exception ex )
			{
				tep.HandleException( Op.ShowLog, ex );
			}
			finally
			{
				Logger.WriteInfoFormat( LogSource.UI, "Execution complete." );
				// Runs on success and on failure, so the pane is repainted either way.
				Invalidate();
			}
		}

		/****************************************************************************/

		#region IPrirovanTaskpane Members

		public UserControl Self
		{
			get { return this; }
		}

		/****************************************************************************/

		public UserControl Child
		{
			get { return showLog; }
		}

		/****************************************************************************/

		public void Stop()
		{
			// Only hides the pane; cached data and the displayed entries are kept.
			InvokeInternal( () => Visible = false );
		}

		/****************************************************************************/

		public void Execute( string fullName, CacheData data )
		{
			// Caching before display lets a later window activation for the same full name restore
			// these entries without a new request.
			cache.UpdateOrAdd( fullName, data );

			InvokeInternal( () =>
			{
				Visible = true;
				showLog.Set( data.LogEntries );
			} );
		}

		/****************************************************************************/

		private void UpdateFromCache( string fullName )
		{
			InvokeInternal( () =>
			{
				// Switching to a document that has never been loaded empties the list instead of
				// leaving the previous document's entries.
				if ( cache.Contains( fullName ) )
				{
					showLog.Set( cache[fullName].LogEntries );
				}
				else
				{
					showLog.Clear();
				}
			} );
		}

		/****************************************************************************/

		public void Clear()
		{
			InvokeInternal( () => showLog.Clear() );
		}

		/****************************************************************************/

		public bool TaskPaneVisible
		{
			get { return Visible; }
			// The setter is marshalled to the UI thread, but the getter reads Visible directly.
			set { InvokeInternal( () => Visible = value ); }
		}

		/****************************************************************************/

		public void StopActiveShowLogView()
		{
			Stop();
		}

		#endregion

		/****************************************************************************/

		private void OnNextRevisionsRequest( object sender, EventArgs e )
		{
			try
			{
				Logger.WriteInfoFormat( LogSource.UI, "Operation '{0}' has been executed by user.", Op.ShowLog );

				using ( IOperationContext context = applicationController.OpenOperationContext(this,
										showLogController, new OpSettings( OpRoot.Document ) ) )
				using ( IUserInteractionContext uic = new BlockingUserInteractionContext( context ) )
				{
					uic.Execute( () =>
					{
						// With no open document there is no full name to key the cache, so the
						// list is cleared and a warning shown.
						if ( !context.DocumentManager.IsAnyDocumentOpened )
						{
							Clear();
							context.Uic.ShowWarning( MH.GetMessage( Op.ShowLog, Res.CannotPerform, "There is no open document available." ) );
							return;
						}

						// The first request for a document loads the default number of entries and
						// skips the increment, so a new document starts from the default count.
						if ( ProcessNonCachedDocument( context ) )
						{
							return;
						}

						// Increment updates the cached entry by the increment constant and returns
						// it; its RevisionCount then sets how many revisions the new request asks
						// for.
						CacheData data = cache.Increment( context.Data.DocumentContent.GetFullName(),
																Constants.ShowLogEntriesIncrementCount );

						var args = new ShowLogArgs( data.RevisionCount );
						CommonAuto.Create( context ).ShowLog( args );
					} );
				}
			}
			catch ( Exception ex )
			{
				tep.HandleException( Op.ShowLog, ex );
			}
			finally
			{
				Logger.WriteInfoFormat( LogSource.UI, "Execution complete." );
				Invalidate();
			}
		}

		/****************************************************************************/

		private bool ProcessNonCachedDocument( IOperationContext context )
		{
			// Returns true only when it has itself issued the default-size request, telling the
			// caller to stop.
			if ( cache.Contains( context.Data.DocumentContent.GetFullName() ) )
			{
				return false;
			}//if

			var args = new ShowLogArgs( Constants.ShowLogEntriesDefaultCount );
			CommonAuto.Create( context ).ShowLog( args );
			return true;
		}

		/****************************************************************************/

		private void OnRefreshRequest( object sender, ObjectEventArgs<string> e )
		{
			try
			{
				Logger.WriteInfoFormat( LogSource.UI, "Operation '{0}' has been executed by user.", Op.ShowLog );

				using ( IOperationContext context = applicationController.OpenOperationContext(this,
										showLogController, new OpSettings( OpRoot.Document ) ) )
				using ( IUserInteractionContext uic = new BlockingUserInteractionContext( context ) )
				{
					uic.Execute( () =>
					{
						if ( !context.DocumentManager.IsAnyDocumentOpened )
						{
							Clear();
							context.Uic.ShowWarning( MH.GetMessage( Op.ShowLog, Res.CannotPerform, "There is no open document available." ) );
							return;
						}

						if ( ProcessNonCachedDocument( context ) )
						{
							return;
						}

						// Unlike next-revisions, refresh re-requests the same count already
						// cached, so the list is reloaded without growing.
						CacheData data = cache[context.Data.DocumentContent.GetFullName()];

						var args = new ShowLogArgs( data.RevisionCount );
						CommonAuto.Create( context ).ShowLog( args );
					} );
				}
			}
			catch ( Exception ex )
			{
				tep.HandleException( Op.ShowLog, ex );
			}
			finally
			{
				Logger.WriteInfoFormat( LogSource.UI, "Execution complete." );
				Invalidate();
			}
		}

		/****************************************************************************/

		private void OnDocumentOpenedFromSelectedRevision( object sender, ObjectEventArgs<long> e )
		{
			try
			{
				Logger.WriteInfoFormat( LogSource.UI, "Operation '{0}' has been executed by user.", Op.ShowLog );

				using ( IOperationContext context = applicationController.OpenOperationContext(this,
										showLogController, new OpSettings( OpRoot.Document ) ) )
				using ( IUserInteractionContext uic = new BlockingUserInteractionContext( context ) )
				{
					uic.Execute( () =>
					{
						// e.Value is the selected revision id passed to Export; the log list is
						// cleared whether or not the export succeeds.
						bool result = CommonAuto.Create( context ).Export( e.Value );
						Clear();

						if ( result )
						{
							// Progress is hidden only after a successful export.
							context.Uic.HideProgress();
						}
					} );
				}
			}
			catch ( Exception ex )
			{
				tep.HandleException( Op.ShowLog, ex );
			}
			finally
			{
				Logger.WriteInfoFormat( LogSource.UI, "Execution complete." );
				Invalidate();
			}
		}

		/****************************************************************************/

		private void InvokeInternal( Action action )
		{
			// Invoke is synchronous, so callers on a worker thread wait until the action has run
			// on the control's thread.
			if ( InvokeRequired )
			{
				Invoke( action, null );
			}
			else
			{
				action();
			}
		}

		/****************************************************************************/

		#region View Members

		bool IView.Visible
		{
			// These explicit IView members forward to the inherited Control properties.
			get { return Visible; }
		}

		bool IView.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}

		bool IView.IsDisposed
		{
			get { return IsDisposed; }
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			// Standard designer disposal of the components container; base.Dispose() above also
			// ends up here.
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private IContainer components = null;

		private ShowLogControl showLog;

		private void InitializeComponent()
		{
			this.showLog = new global::Addin.UI.Controls.ShowLogControl();
			this.SuspendLayout();
			// 
			// showLog
			// 
			this.showLog.BackColor = System.Drawing.Color.Transparent;
			this.showLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.showLog.Location = new System.Drawing.Point(0, 0);
			this.showLog.Name = "showLog";
			this.showLog.Size = new System.Drawing.Size(435, 501);
			this.showLog.TabIndex = 0;
			// 
			// ShowLogTaskpane
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.showLog);
			this.Name = "ShowLogTaskpane";
			this.Size = new System.Drawing.Size(435, 501);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
