/*
 * Checks out a Subversion repository into a target folder, optionally copies a starter document
 * into it, and then passes the folder to a pluggable opener. One opener launches the folder
 * through the shell, and the other does nothing. The checkout, the document copy and the overall
 * flow each catch exceptions separately and return a failed result with a different user message.
 * That message therefore tells the caller which stage failed, while the full exception goes only
 * to the log.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Windows.Forms;

using Core;
using Utils.Logging;
using Utils.Security;

namespace Addin.Setup.CustomActions.Svn
{
  internal class ExploreWorkingCopyProvider : IOpenWorkingCopyProvider
  {
    #region Implementation of IOpenWorkingCopyProvider

    /// <summary>
    /// Starting a process with a directory path as the file name hands that path to the shell to
    /// open.
    /// </summary>
    public void Open(string dir)
    {
      System.Diagnostics.Process process = new System.Diagnostics.Process();
      process.StartInfo = new System.Diagnostics.ProcessStartInfo(dir);
      process.Start();
    }

    #endregion
  }

  /// <summary>
  /// Lets callers skip showing the folder after checkout.
  /// </summary>
  internal class NoOpenWorkingCopyProvider : IOpenWorkingCopyProvider
  {
    #region Implementation of IOpenWorkingCopyProvider

    public void Open(string dir)
    {
    }

    #endregion
  }

  internal static class WorkingCopyMaker
  {
    /// <summary>
    /// The name the starter document gets inside the working copy, whatever its source file is
    /// called.
    /// </summary>
    private const string startUsingNewFileName = "Start Using SolbeRa.docx";

    public static SubversionOperationResult StartSilent(
      string repository,
      string targetPath,
      string startUsingDocumentPath,
      bool allUsers,
      IWin32Window owner,
      IOpenWorkingCopyProvider openWorkingCopyProvider
    )
    {
      try
      {
        Logger.WriteDebugFormat(LogSource.MSISetup, "Repository: {0}", repository);
        Logger.WriteDebugFormat(LogSource.MSISetup, "TargetPath: {0}", targetPath);
        Logger.WriteDebugFormat(LogSource.MSISetup, "StartUsingDocumentPath: {0}", startUsingDocumentPath);
        Logger.WriteDebugFormat(LogSource.MSISetup, "AllUsers: {0}", allUsers);

        // Only in all-users mode is the folder created or reused here and opened to the
        // administrators and users groups before checkout.
        if (allUsers)
        {
          DirectoryInfo workingCopyFolderInfo = Directory.Exists(targetPath) ? new DirectoryInfo(targetPath) : Directory.CreateDirectory(targetPath);
          SecurityHelper.EnsureDirectoryAccess(SecurityHelper.GetGroupNameBySid(SecurityConstants.GROUP_ADMINISTRATORS_SID), workingCopyFolderInfo, FileSystemRights.FullControl, AccessControlType.Allow);
          SecurityHelper.EnsureDirectoryAccess(SecurityHelper.GetGroupNameBySid(SecurityConstants.GROUP_USERS_SID), workingCopyFolderInfo, FileSystemRights.FullControl, AccessControlType.Allow);
        }

        ISvnClient svnClient = new LibSvnClient(owner);

        // A failed checkout returns at once, so no document is copied and nothing is opened.
        try
        {
          svnClient.Checkout(repository, targetPath);
        }
        catch (Exception ex)
        {
          // The log receives the whole exception, including the stack trace, while the user sees
          // only its Message.
          string message = string.Format("Error during checkout repository '{0}' into the '{1}':" + "\r\n\r\n" + "Internal message:" + "\r\n" + "{2}",
                                         repository, targetPath, ex);
          Logger.WriteError(LogSource.MSISetup, message);

          return new SubversionOperationResult(string.Format("Error during checkout:\r\n{0}\r\n\r\n" +
                    "See log for more details.", ex.Message));
        }

        // A null path skips the document step.
        if (startUsingDocumentPath != null)
        {
          try
          {
            string startUsingFile = Path.Combine(targetPath, startUsingNewFileName);

            // A copy of the document that came from the repository is kept as is; File.Copy would
            // throw on an existing target anyway.
            if (File.Exists(startUsingFile))
            {
              Logger.WriteInfo(LogSource.MSISetup, "Copying of StartUsing.docx was skipped. This file already exists in the repository.");
            }
            else
            {
              File.Copy(startUsingDocumentPath, startUsingFile);
            }
          }
          catch (Exception ex)
          {
            string message = string.Format("Could not copy file '{0}' to '{1}':" + "\r\n\r\n" + "Internal message:" + "\r\n" + "{2}",
                                           startUsingDocumentPath, targetPath, ex.ToString());
            Logger.WriteError(LogSource.MSISetup, message);

            // The checked-out working copy stays on disk, but it is not opened.
            return new SubversionOperationResult("StartUsing document could not be created. See log for more details.");
          }
        }

        Logger.WriteDebugFormat(LogSource.MSISetup, "Opening checkouted working copy at '{0}'", targetPath);
        // The opener runs last, after checkout and any document copy have succeeded; an exception
        // it throws reaches the outer catch.
        openWorkingCopyProvider.Open(targetPath);
        return new SubversionOperationResult(true);
      }
      catch (Exception ex)
      {
        Logger.WriteErrorFormat(LogSource.MSISetup, "WorkingCopyMaker.StartSilent error: {0}", ex);
        // This catch also receives failures from the permission step and from the opener, and all
        // of them get the same user message.
        return new SubversionOperationResult("Cannot open working copy directory. See log for more details.");
      }
    }
  }
}
