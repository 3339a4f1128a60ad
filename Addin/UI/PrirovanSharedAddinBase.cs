using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Addin.Logic;
using Addin.Logic.Views;
using Addin.Resources;
using Addin.UI.Exceptions;
using Extensibility;
using Microsoft.Office.Core;
using Utils;
using Utils.FileSystem;
using Utils.Logging;
using Utils.Win32;
using _CustomTaskPane=Microsoft.Office.Core._CustomTaskPane;
using COMAddIn=Microsoft.Office.Core.COMAddIn;

namespace Addin.UI
{
    public abstract class PrirovanSharedAddinBase : PrirovanRibbon, IDTExtensibility2, ICustomTaskPaneConsumer, ITaskPaneFactory
    {
        #region Private members

        PrirovanAddinHelper addinHelper;
        ComPtr<COMAddIn> addInInstance;
        IApplicationController applicationController;
        IApplicationWrapper applicationWrapper;
        AddinExceptionPolicy aep;
        ICTPFactory ctpFactory;
        ComPtr<object> officeApp;

        #endregion

        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <value>The application.</value>
        protected object Application
        {
            get { return officeApp.Ptr; }
        }

        #region Abstract methods

        protected abstract IApplicationWrapper GetApplication();
        protected abstract Win32CachingWindowGetter GetWin32ApplicationHelper();

        #endregion

        #region Helper methods

        /// <summary>
        /// Sets the minimum level written to the given file. It defaults to Error unless the
        /// PRIROVAN_MINLOGLEVEL variable names a valid level.
        /// </summary>
        void InitLogger(string logFileName)
        {
            LogCategory logCategory = LogCategory.Error;
            try
            {
                // Get min log level from environment variable
                string minLogValue = Environment.GetEnvironmentVariable("PRIROVAN_MINLOGLEVEL");
                int minLogLevel;
                if (!string.IsNullOrEmpty(minLogValue) && int.TryParse(minLogValue, out minLogLevel) &&
                    minLogLevel >= (int)LogCategory.Debug && minLogLevel <= (int)LogCategory.Error)
                {
                    // The environment value is used only when it parses as an integer within the
                    // Debug..Error range. Anything else, including an empty or missing variable,
                    // leaves the level at Error.
                    logCategory = (LogCategory)minLogLevel;
                }
            }
            finally
            {
                // This runs in finally, so the logger is always initialized, even if reading the
                // environment throws. Every later Logger call depends on this.
                Logger.Init(logFileName, logCategory);
            }
        }

        #endregion

        #region IDTExtensibility2 Members
        
        /// <summary>
        /// Called when [init].
        /// </summary>
        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// Called when the add-in is loaded by the host application.
        /// </summary>
        /// <param name="application">An object reference to the host application.</param>
        /// <param name="connectMode">ext_ConnectMode</param>
        /// <param name="addInInst">COMAddIn</param>
        /// <param name="custom">A zero-based array of values specifying custom data. Microsoft Office applications pass to the Add-In an empty array, which is reserved for future use.</param>
        public void OnConnection(object application, ext_ConnectMode connectMode, 
            object addInInst, ref Array custom)
        {
            // Create shared add-in's log filename
            string logPath = Path.GetDirectoryName(
                FileSystemHelper.GetAssemblyFullName(Assembly.GetExecutingAssembly()));
            // The log file sits next to the add-in assembly, so each install location writes its
            // own log.
            string logFileName = Path.Combine(logPath, "SolbeRa.SharedAddin.log");

            // The logger is initialized before anything else so that the failure paths below can
            // write to it.
            InitLogger(logFileName);

            // Check controller parameters
            try
            {
                officeApp = new ComPtr<object>(application);
                // The host passes addInInst as an object. The cast throws if it is not a COMAddIn,
                // which is handled by the catch below.
                addInInstance = new ComPtr<COMAddIn>((COMAddIn)addInInst);
            }
            catch
            {
                if (officeApp != null)
                {
                    officeApp.Dispose();
                    officeApp = null;
                }
                if (addInInstance != null)
                {
                    addInInstance.Dispose();
                    addInInstance = null;
                }
            }

            // Either wrapper may be missing here because the cast of addInInst to COMAddIn threw
            // and the catch released whatever had been built. The add-in then disposes itself and
            // stops before any controller exists.
            if (addInInstance == null || officeApp == null)
            {
                Dispose();
                return;
            }

            Logger.WriteInfo(LogSource.PRIROVAN, "Begin initialization addin.");

            IViewFactory viewFactory;
            Win32CachingWindowGetter win32CachingWindowGetter;
            UserInteractionController userInteractionController;

            try
            {
                addinHelper = new PrirovanAddinHelper();

                #region Init addin

                viewFactory = addinHelper.GetViewFactory();
                applicationWrapper = GetApplication();
                win32CachingWindowGetter = GetWin32ApplicationHelper();
                userInteractionController =
                    new UserInteractionController(viewFactory, win32CachingWindowGetter);

                aep = new AddinExceptionPolicy(userInteractionController);

                // When assembly could not be resolved we log warning message
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            }
            catch (Exception ex)
            {
                // The exception policy shows errors through the user interaction controller. Until
                // it exists, the failure can only be logged and shown in a plain message box.
                if (aep != null)
                {
                    aep.HandleException(MH.Op.AddinEvent, new AddinInitializationException(ex));
                    return;
                }

                Logger.WriteException(LogSource.PRIROVAN, ex);
                MessageBox.Show(MH.GetMessage(MH.Op.AddinEvent, MH.Res.Unexpected,
                                              RtfHelper.FormatPath(ex.Message), true), "SolbeRa");
                return;
            }

            #endregion

            #region Init controllers

            try
            {
                applicationController = addinHelper.GetApplicationController(applicationWrapper, win32CachingWindowGetter);
                showLogController = new ShowLogController(viewFactory, applicationWrapper,
                                                          applicationController, win32CachingWindowGetter);
                // Events are subscribed only after both controllers exist, so handlers fired by
                // the host find them ready.
                applicationWrapper.SubscribeAll();

                // Init belongs to the ribbon base class. It receives the same controller instances
                // this class disposes at shutdown.
                Init(userInteractionController, applicationWrapper, applicationController, showLogController);

                LogSystemConfigurationData();

                // Visual styles are enabled only after everything else in this block succeeded. If
                // any earlier step throws, this call is skipped.
                System.Windows.Forms.Application.EnableVisualStyles();

                OnInit();
            }
            catch (Exception ex)
            {
                // The first block returns on failure, so aep is always set by the time this
                // handler runs.
                aep.HandleException(MH.Op.AddinEvent, new AddinInitializationException(ex));
            }
            finally
            {
                Logger.WriteInfo(LogSource.PRIROVAN, "End initialization addin.");
            }

            #endregion
        }

        /// <summary>
        /// Called before SolbeRa addin shutdown.
        /// </summary>
        public override void Dispose()
        {
            Logger.WriteInfo(LogSource.PRIROVAN, "Addin shutdown.");

            try
            {
                // The base ribbon is released first, while the application wrapper and controllers
                // it was given are still alive.
                base.Dispose();
                // The handler is removed so a static AppDomain event no longer calls into the
                // unloaded add-in.
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;

                #region Free resources

                if (officeApp != null)
                {
                    officeApp.Dispose();
                    officeApp = null;
                }

                // The controller is disposed before the wrapper it was created from.
                if (applicationController != null)
                {
                    applicationController.Dispose();
                    applicationController = null;
                }

                if(applicationWrapper != null)
                {
                    applicationWrapper.Dispose();
                    applicationWrapper = null;
                }

                if (addInInstance != null)
                {
                    addInInstance.Dispose();
                    addInInstance = null;
                }

                addinHelper = null;

                // Force finalizer run for Win32 UI elements that can keep its childs.

                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                // WaitForPendingFinalizers lets finalizers queued by the first collection run.
                // Objects they release only become collectable in the second pass below.
                GC.WaitForPendingFinalizers();

                // To reference all generations call is needed twice. 
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                GC.WaitForPendingFinalizers();

                #endregion

                // The logger is shut down last so that every release step above can still write to
                // the log.
                Logger.Deinit();
            }
            catch (Exception ex)
            {
                // If OnConnection failed before the exception policy was built, aep is null here.
                // This handler would then throw from inside Dispose.
                aep.HandleException(MH.Op.AddinEvent, new AddinDeinitializationException(ex));
            }
        }

        /// <summary>
        /// Called when [disconnection].
        /// </summary>
        /// <param name="removeMode">The remove mode.</param>
        /// <param name="custom">The custom.</param>
        public void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom)
        {
        }

        /// <summary>
        /// Called when [add ins update].
        /// </summary>
        /// <param name="custom">The custom.</param>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>
        /// Called after any initialization addin has completed.
        /// </summary>
        /// <param name="custom">A zero-based array of values specifying custom data. Microsoft Office applications pass to the Add-In an empty array, which is reserved for future use.</param>
        public void OnStartupComplete(ref Array custom)
        {
            Logger.WriteInfo(LogSource.PRIROVAN, "Begin task panes initialization.");

            try
            {
                // The show-log controller is given this object as its pane factory only once
                // startup is complete. If OnConnection failed before the controller was created,
                // the resulting exception goes to the policy, or only to the log when OnConnection
                // stopped before the policy was built.
                this.showLogController.Factory = this;
            }
            catch (Exception ex)
            {
                if (aep != null)
                {
                    aep.HandleException(MH.Op.AddinEvent, new TaskPaneInitializationException(ex));
                }
                else
                {
                    Logger.WriteException(LogSource.PRIROVAN, ex);
                }
            }
            finally
            {
                Logger.WriteInfo(LogSource.PRIROVAN, "End task panes initialization.");
            }
        }

        /// <summary>
        /// Called when [begin shutdown].
        /// </summary>
        /// <param name="custom">The custom.</param>
        public void OnBeginShutdown(ref Array custom)
        {
            // Close add-in resources now (for solving Excel problem #543)
            Dispose();
        }

        #endregion

        #region ICustomTaskPaneConsumer Members

        /// <summary>
        /// Provides the add-in with a factory to use to create a user control to
        /// host in the task pane.
        /// </summary>
        /// <param name="ctpFactoryInstance">A reference to the <see cref="ICTPFactory"/> instance.</param>
        public void CTPFactoryAvailable(ICTPFactory ctpFactoryInstance)
        {
            this.ctpFactory = ctpFactoryInstance;
        }

        #endregion

        #region ITaskPaneFactory Members

        /// <summary>
        /// Creates the task pane.
        /// </summary>
        /// <param name="controlProgId">The ProgId of the hosted control.</param>
        /// <param name="paneTitle">The pane title.</param>
        /// <param name="visible">Specifies pane visibility.</param>
        /// <returns>CustomTaskPane instance.</returns>
        public object CreateTaskPane(string controlProgId, string paneTitle, bool visible)
        {
            // The host supplies the factory through CTPFactoryAvailable. Until then no pane can be
            // created, and callers receive null.
            if (this.ctpFactory == null)
            {
                Logger.WriteError(LogSource.PRIROVAN, "Task pane could not be created. CTP factory is not set.");
                return null;
            }

            // Type.Missing fills the optional COM argument, so the host creates the pane in its
            // default window.
            CustomTaskPane customTaskPane = ctpFactory.CreateCTP(controlProgId, paneTitle, Type.Missing);
            // Every pane is docked on the right. Visibility is set after docking, as requested by
            // the caller.
            customTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
            customTaskPane.Visible = visible;

            return customTaskPane;
        }

        #endregion

        #region Event handlers

        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Logger.WriteWarningFormat(LogSource.PRIROVAN, "Unresolved assembly: {0}", args.Name);
            // Returning null keeps normal resolution failure. This handler only logs the name and
            // never supplies an assembly.
            return null;
        }

        #endregion

        public void LogSystemConfigurationData()
        {
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "------System Configuration------");
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "OS version: {0}", Environment.OSVersion);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "System directory: {0}", Environment.SystemDirectory);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "User interactive: {0}", Environment.UserInteractive);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "CurrentCulture: {0}", CultureInfo.CurrentCulture);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "CurrentUICulture: {0}", CultureInfo.CurrentUICulture);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "CLR version: {0}", Environment.Version);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Installed frameworks: {0}", RuntimeEnvironment.GetSystemVersion());

            // A Process from GetCurrentProcess has no StartInfo set by the launcher, so the
            // working directory and file name logged below come from the environment and the
            // process's main module.
            Process process = Process.GetCurrentProcess();

            Logger.WriteDebugFormat(LogSource.PRIROVAN, "----------Process Info----------");
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Name: {0}", process.ProcessName);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Working directory: {0}", Environment.CurrentDirectory);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "File name: {0}", process.MainModule.FileName);

            string[] args = Environment.GetCommandLineArgs();
            // The null check guards the join, so the log line is always written.
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Command-line arguments: {0}", args == null ? "" : string.Join(", ", args));
            // Reports whether the host runs as a 32-bit process on 64-bit Windows.
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Wow mode: {0}", Win32Helper.IsWow64Process(process.Handle));

            Logger.WriteDebugFormat(LogSource.PRIROVAN, "----------Product Info----------");
            // Missing product name and manufacturer are logged as "n/a" rather than as an empty
            // value.
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Product Name: {0}", ProductInfo.ProductFullName ?? "n/a");
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Manufacturer: {0}", ProductInfo.Manufacturer ?? "n/a");
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Version: {0}", ProductInfo.Version);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Build Date: {0}", ProductInfo.BuildDate.Date);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "Is X64 Version: {0}", ProductInfo.IsX64Version);
            Logger.WriteDebugFormat(LogSource.PRIROVAN, "--------------------------------");
        }
    }
}
