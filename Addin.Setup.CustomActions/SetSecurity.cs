/*
 * Installer custom actions for an add-in setup. SetSecurity reads installer context parameters and
 * replaces the code access security policy that grants full trust to the add-in's assemblies. On a
 * first install it can also create a Subversion repository and check out a working copy. Install
 * and Repair share InternalInstall, which removes any old policy before adding the new one; Repair
 * stops after the policy step. Rollback and Uninstall only remove the policy by its assembly code
 * group name, and each public entry point wraps failures in an InstallException.
 * UninstallPreviousVersion runs msiexec on commit to remove listed earlier product versions.
 */
namespace Addin.Setup.CustomActions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.IO;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using Addin.Setup.CustomActions.Exceptions;
    using Addin.Setup.CustomActions.Svn;
    using global::Utils.Logging;
    using global::Utils.Win32;

    /// <summary>
    /// Picked up by installer tooling because RunInstaller is true; the full-trust demand applies
    /// to every caller of the class.
    /// </summary>
    [RunInstaller(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed class SetSecurity : Installer
    {
        /// <summary>
        /// Context parameter keys shared by install, rollback and uninstall; the value "1" for
        /// allUsers selects the machine-wide policy, and any other value, including a missing one,
        /// selects per-user.
        /// </summary>
        private const string AllUsersArgumentName = "allUsers";
        private const string SolutionCodeGroupNameArgumentName = "solutionCodeGroupName";
        private const string AssemblyCodeGroupNameArgumentName = "assemblyCodeGroupName";
        private const string SetupWindowTitleArgumentName = "setupWindowTitle";

        public SetSecurity()
            : base()
        {
        }

        /// <summary>
        /// Lets a caller run the actions outside the normal installer pipeline by supplying the
        /// parameters directly.
        /// </summary>
        public SetSecurity(InstallContext context)
        {
            this.Context = context;
        }

        /// <summary>
        /// Not an Installer override, so it runs only when called explicitly; it repeats the base
        /// install and the policy replacement but skips the repository and working copy steps.
        /// </summary>
        public void Repair(IDictionary stateSaver)
        {
            try
            {
                base.Install(stateSaver);

                InternalInstall(stateSaver, true);
            }
            catch (Exception ex)
            {
                throw new InstallException(Messages.RepairError, ex);
            }
        }

        /// <summary>
        /// Runs the base install first so any nested installers finish before the custom actions;
        /// every exception, including a bad uilevel value, surfaces as InstallException with the
        /// install message.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                Logger.WriteDebug(LogSource.Interop, "Install. Start custom actions.");

                base.Install(stateSaver);

                InternalInstall(stateSaver, false);
            }
            catch (Exception ex)
            {
                throw new InstallException(Messages.InstallError, ex);
            }
            finally
            {
                Logger.WriteDebug(LogSource.Interop, "Install. Stop custom actions.");
            }
        }

        /// <summary>
        /// Undoes only the security policy; a repository or working copy created before the failure
        /// is left in place.
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            try
            {
                base.Rollback(savedState);

                InternalRollback();
            }
            catch (Exception ex)
            {
                throw new InstallException(Messages.RollbackError, ex);
            }
        }

        /// <summary>
        /// Unlike Install, this does not call base.Uninstall, so only the policy removal runs here.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                Logger.WriteDebug(LogSource.Interop, "Uninstall. Start custom actions.");

                InternalUninstall();
            }
            catch (Exception ex)
            {
                throw new InstallException(Messages.UninstallError, ex);
            }
            finally
            {
                Logger.WriteDebug(LogSource.Interop, "Uninstall. Stop custom actions.");
            }
        }

        private void InternalRollback()
        {
            string allUsersValue = Context.Parameters[AllUsersArgumentName];
            string argAssemblyCodeGroupName = Context.Parameters[AssemblyCodeGroupNameArgumentName];

            // The code group name is the only key used to find the policy, so removal cannot
            // proceed without it.
            if (string.IsNullOrEmpty(argAssemblyCodeGroupName))
                throw new InvalidContextArgumentException(AssemblyCodeGroupNameArgumentName, Messages.InvalidAssemblyCodeGroupName);

            bool argAllUsers = string.Equals(allUsersValue, "1");

            CaspolSecurityPolicyCreator.TryRemoveSecurityPolicy(argAllUsers, argAssemblyCodeGroupName);
        }

        private void InternalInstall(IDictionary stateSaver, bool repair)
        {
            Logger.WriteDebug(LogSource.Interop, "Reading context arguments...");

            // Target directory is derived from the installed assembly's path, so a missing
            // assemblypath yields a null directory and is reported by the targetDir check, which
            // runs first.
            string allUsersValue = Context.Parameters[AllUsersArgumentName];
            string windowTitle = Context.Parameters[SetupWindowTitleArgumentName];
            string argSolutionCodeGroupName = Context.Parameters[SolutionCodeGroupNameArgumentName];
            string argSolutionCodeGroupDescription = Context.Parameters["solutionCodeGroupDescription"];
            string argAssemblyPath = Context.Parameters["assemblypath"];
            string argTargetDir = Path.GetDirectoryName(argAssemblyPath);
            string argAssemblyCodeGroupName = Context.Parameters[AssemblyCodeGroupNameArgumentName];
            string argAssemblyCodeGroupDescription = Context.Parameters["assemblyCodeGroupDescription"];
            string argUILevel = Context.Parameters["uilevel"];

            Logger.WriteDebug(LogSource.Interop, "Validating context arguments...");

            if (string.IsNullOrEmpty(argSolutionCodeGroupName))
                throw new InvalidContextArgumentException(SolutionCodeGroupNameArgumentName, Messages.InvalidSolutionCodeGroupName);
            if (string.IsNullOrEmpty(argSolutionCodeGroupDescription))
                throw new InvalidContextArgumentException("solutionCodeGroupDescription", Messages.InvalidSolutionCodeGroupDescription);
            if (string.IsNullOrEmpty(argTargetDir))
                throw new InvalidContextArgumentException("targetDir", Messages.InvalidTargetDir);
            if (string.IsNullOrEmpty(argAssemblyPath))
                throw new InvalidContextArgumentException("assemblyPath", Messages.InvalidAssemblyPath);
            if (string.IsNullOrEmpty(argAssemblyCodeGroupName))
                throw new InvalidContextArgumentException(AssemblyCodeGroupNameArgumentName, Messages.InvalidAssemblyCodeGroupName);
            if (string.IsNullOrEmpty(argAssemblyCodeGroupDescription))
                throw new InvalidContextArgumentException("assemblyCodeGroupDescription", Messages.InvalidAssemblyCodeGroupDescription);
            if (string.IsNullOrEmpty(windowTitle))
                throw new InvalidContextArgumentException(SetupWindowTitleArgumentName, "The specified setup window title is empty.");
            if (string.IsNullOrEmpty(argUILevel))
                throw new InvalidContextArgumentException("uilevel", "uilevel is not set.");

            // Installer UI levels below 4 count as silent; for example uilevel "2" gives true and
            // "5" gives false. A non-numeric value makes int.Parse throw.
            bool isSilentUI = int.Parse(argUILevel) < 4;
            bool argAllUsers = string.Equals(allUsersValue, "1");
            Hwnd setupWizardOwner = null;

            // The setup window is looked up by title only when UI is shown; in silent mode the
            // owner stays null and no message boxes appear.
            if (!isSilentUI)
                setupWizardOwner = Hwnd.FromHandle(Win32WindowHelper.GetWindowByName(windowTitle).Handle);

            Logger.WriteDebug(LogSource.Interop, "Trying to remove an old security policy...");
            // Removing first makes repeated installs and repairs replace the policy instead of
            // adding a second code group with the same name.
            CaspolSecurityPolicyCreator.TryRemoveSecurityPolicy(argAllUsers, argAssemblyCodeGroupName);


            Logger.WriteDebug(LogSource.Interop, "Trying to set the new security policy...");

            List<string> fullTrustAssembliesFileNames = new List<string>();

            // Collects bare file names, not full paths, of the add-in assemblies in the target
            // directory that match the pattern; the policy creator receives the directory
            // separately.
            foreach (string file in Directory.GetFiles(argTargetDir, "*SolbeRa*.dll"))
            {
                fullTrustAssembliesFileNames.Add(Path.GetFileName(file));
            }

            // The Subversion libraries are always trusted, and the two shared add-in assemblies
            // are added only if the directory scan did not already find them, so neither appears
            // twice.
            fullTrustAssembliesFileNames.Add("SharpSvn.dll");
            fullTrustAssembliesFileNames.Add("SharpSvn.UI.dll");
            if (!fullTrustAssembliesFileNames.Contains("SolbeRa.Word.SharedAddin.dll"))
                fullTrustAssembliesFileNames.Add("SolbeRa.Word.SharedAddin.dll");
            if (!fullTrustAssembliesFileNames.Contains("SolbeRa.Excel.SharedAddin.dll"))
                fullTrustAssembliesFileNames.Add("SolbeRa.Excel.SharedAddin.dll");

            // A policy failure is logged and fails the install or repair before any repository or
            // working copy step.
            try
            {
                CaspolSecurityPolicyCreator.AddSecurityPolicy(
                    argAllUsers,
                    argSolutionCodeGroupName,
                    argSolutionCodeGroupDescription,
                    argTargetDir,
                    fullTrustAssembliesFileNames.ToArray(),
                    argAssemblyCodeGroupName,
                    argAssemblyCodeGroupDescription);
            }
            catch (SecurityException ex)
            {
                // Both handlers log and rethrow, so the caller still wraps the failure in
                // InstallException.
                Logger.WriteErrorFormat(LogSource.Interop, "Error during add security policy: {0}", ex.ToString());
                throw;
            }
            catch (Exception ex)
            {
                Logger.WriteErrorFormat(LogSource.Interop, "Unexpected exception: {0}", ex.ToString());
                throw;
            }

            // NOTE we have not to create any repository or checkothut working copy on repair, only update packages
            if (repair)
                return;

            Logger.WriteDebug(LogSource.Interop, "Creating a repository...");

            bool createdNewRepository = false;
            // reppath controls repository creation: "skip" bypasses it, a missing key aborts both
            // this step and the checkout, and any other value is the path to create.
            string repositoryTargetPath = this.Context.Parameters.ContainsKey("reppath") ? this.Context.Parameters["reppath"] : null;

            if (repositoryTargetPath != "skip")
            {
                if (repositoryTargetPath != null)
                {
                    SubversionOperationResult repositoryMakingResult = RepositoryMaker.StartSilent(repositoryTargetPath, argAllUsers, setupWizardOwner);

                    // A failed repository creation is reported but does not stop the method, so
                    // the checkout below is still attempted.
                    if (!repositoryMakingResult.IsSuccess)
                    {
                        Logger.WriteError(LogSource.Interop, repositoryMakingResult.UserErrorMessage);

                        if (!isSilentUI)
                            MessageBox.Show(setupWizardOwner, repositoryMakingResult.UserErrorMessage, string.Format("{0} Error", "SolbeRa"));
                    }
                    else
                    {
                        createdNewRepository = true;
                        Logger.WriteDebug(LogSource.Interop, "Done.");
                    }
                }
                else
                {
                    Logger.WriteErrorFormat(LogSource.Interop, "Repository could not be created - repositoryTargetPath variable is null");

                    if (!isSilentUI)
                        MessageBox.Show(setupWizardOwner, "Cannot create repository. See log for more details.", string.Format("{0} Internal Error", "SolbeRa"));

                    // Returning here also skips the working copy checkout.
                    return;
                }
            }

            Logger.WriteDebug(LogSource.Interop, "Checkouting a working copy...");

            // Resolved relative to the target directory, one level up into Docs.
            string startUsingGuideDocxPath = Path.Combine(argTargetDir, @"..\Docs\StartUsing.docx");
            string workingCopyTargetSrcUriPath = this.Context.Parameters.ContainsKey("wcsrc") ? this.Context.Parameters["wcsrc"] : null;

            if (workingCopyTargetSrcUriPath != "skip")
            {

                // Without an explicit wcsrc, the checkout source is the repository path from
                // reppath, covering the usual case of checking out the repository just created.
                if (workingCopyTargetSrcUriPath == null)
                    workingCopyTargetSrcUriPath = repositoryTargetPath;

                string workingCopyTargetPath = this.Context.Parameters.ContainsKey("wcdst") ? this.Context.Parameters["wcdst"] : null;

                // wcdst has no default, so a missing destination aborts the checkout.
                if (workingCopyTargetSrcUriPath != null && workingCopyTargetPath != null)
                {
                    // NOTE if this is a fresh initialized repository, after working copy checkouting open the start using guide document
                    string startUsingGuideDocumentFilePath = null;
                    // Compared without regard to case, so a path that differs from reppath only in
                    // letter case still counts as the new repository.
                    bool isFreshRepository = string.Equals(workingCopyTargetSrcUriPath, repositoryTargetPath, StringComparison.InvariantCultureIgnoreCase);

                    // The guide is passed only when this run created the repository and the
                    // checkout reads from it; otherwise null is passed.
                    if (createdNewRepository && isFreshRepository)
                    {
                        startUsingGuideDocumentFilePath = startUsingGuideDocxPath;
                    }

                    SubversionOperationResult workingCopyMakingResult = WorkingCopyMaker.StartSilent(
                        workingCopyTargetSrcUriPath,
                        workingCopyTargetPath,
                        startUsingGuideDocumentFilePath,
                        argAllUsers,
                        setupWizardOwner,
                        isSilentUI ? (IOpenWorkingCopyProvider)new NoOpenWorkingCopyProvider() : new ExploreWorkingCopyProvider());

                    if (!workingCopyMakingResult.IsSuccess)
                    {
                        Logger.WriteError(LogSource.Interop, workingCopyMakingResult.UserErrorMessage);

                        if (!isSilentUI)
                            MessageBox.Show(setupWizardOwner, workingCopyMakingResult.UserErrorMessage, string.Format("{0} Error", "SolbeRa"));

                        return;
                    }
                    else
                    {
                        Logger.WriteDebug(LogSource.Interop, "Done.");
                    }
                }
                else
                {
                    Logger.WriteErrorFormat(LogSource.Interop, "Working copy could not be checkouted - workingCopyTargetPath or checkoutUriPath variable is null");

                    if (!isSilentUI)
                        MessageBox.Show(setupWizardOwner, "Cannot checkout working copy. See log for more details.", string.Format("{0} Internal Error", "SolbeRa"));

                    return;
                }
            }
        }

        /// <summary>
        /// Expands the %MYDOCUMENTS% and %SYSTEMDRIVE% tokens in the configured default; for
        /// example "%MYDOCUMENTS%\Work" becomes the current user's Documents folder followed by
        /// "\Work".
        /// </summary>
        private string GetDefaultWorkingCopyDirPath()
        {
            return Properties.Settings.Default.DefaultWorkingCopyDirectoryPath
                .Replace("%MYDOCUMENTS%", Environment.GetFolderPath(Environment.SpecialFolder.Personal))
                .Replace("%SYSTEMDRIVE%", Environment.GetEnvironmentVariable("SYSTEMDRIVE"));
        }

        /// <summary>
        /// Same token expansion as the working copy default, applied to the configured repository
        /// path.
        /// </summary>
        private string GetDefaultRepositoryPath()
        {
            return Properties.Settings.Default.DefaultRepositoryPath
                .Replace("%MYDOCUMENTS%", Environment.GetFolderPath(Environment.SpecialFolder.Personal))
                .Replace("%SYSTEMDRIVE%", Environment.GetEnvironmentVariable("SYSTEMDRIVE"));
        }

        /// <summary>
        /// Same steps as InternalRollback: only the policy keyed by the assembly code group name is
        /// removed.
        /// </summary>
        private void InternalUninstall()
        {
            string allUsersValue = Context.Parameters[AllUsersArgumentName];
            string argAssemblyCodeGroupName = Context.Parameters[AssemblyCodeGroupNameArgumentName];

            if (string.IsNullOrEmpty(argAssemblyCodeGroupName))
                throw new InvalidContextArgumentException(AssemblyCodeGroupNameArgumentName, Messages.InvalidAssemblyCodeGroupName);

            bool argAllUsers = string.Equals(allUsersValue, "1");

            CaspolSecurityPolicyCreator.TryRemoveSecurityPolicy(argAllUsers, argAssemblyCodeGroupName);
        }
    }

    /// <summary>
    /// RunInstaller is false, so installer tooling does not pick this class up automatically; it
    /// runs only if added to an installer some other way.
    /// </summary>
    [RunInstaller(false)]
    public class UninstallPreviousVersion : Installer
    {
        /// <summary>
        /// The /x switch uninstalls the product with the given code; /passive shows only progress
        /// and asks no questions.
        /// </summary>
        const string argsFormat = "/x {0} /passive";
        const string util = "msiexec.exe";
        /// <summary>
        /// Each uninstall is awaited for at most this long; if it takes longer, the loop moves on
        /// without stopping the process.
        /// </summary>
        const int timeout = 30000; //30 seconds

        Dictionary<string, string> previous;

        public override void Commit(IDictionary savedState)
        {
            Logger.WriteDebug(LogSource.Interop, "Commit");
            base.Commit(savedState);

            // Maps a previous version label to its product code; only the code is passed to
            // msiexec.
            previous = new Dictionary<string, string>();
            previous.Add("0.3.0", "{1C78DBD0-36CC-4EC3-AEAF-87F17C9A3CAC}");

            // One Process object is reused for every entry, with new start info assigned before
            // each launch.
            using (System.Diagnostics.Process p = new System.Diagnostics.Process())
            {
                foreach (KeyValuePair<string, string> pair in previous)
                {
                    p.StartInfo = new System.Diagnostics.ProcessStartInfo(util, String.Format(argsFormat, pair.Value));
                    Logger.WriteDebug(LogSource.Interop, p.StartInfo.Arguments);
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    p.Start();
                    // Exceptions from starting msiexec are not caught here, so they propagate out
                    // of Commit unwrapped.
                    p.WaitForExit(timeout);
                }
            }
        }
    }
}
