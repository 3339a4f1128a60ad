/*
 * Creates a Subversion repository in a target folder and reports the outcome as a result object
 * instead of throwing. The folder is created first, and an existing folder is reused. In all-users
 * mode, the administrators and users groups are then given full control. Finally the client
 * creates the repository there. Any exception is logged in full and returned as a failure carrying
 * a short user message.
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
  internal static class RepositoryMaker
	{
    public static SubversionOperationResult StartSilent(string targetPath, bool allUsers, IWin32Window owner)
    {
      try
      {
        ISvnClient svnClient = new LibSvnClient(owner);

        DirectoryInfo repositoryFolderInfo = Directory.CreateDirectory(targetPath);

        // Access is granted before the repository is created inside the folder. When allUsers is
        // false, the folder keeps its default permissions.
        if (allUsers)
        {
          SecurityHelper.EnsureDirectoryAccess(SecurityHelper.GetGroupNameBySid(SecurityConstants.GROUP_ADMINISTRATORS_SID), repositoryFolderInfo, FileSystemRights.FullControl, AccessControlType.Allow);
          SecurityHelper.EnsureDirectoryAccess(SecurityHelper.GetGroupNameBySid(SecurityConstants.GROUP_USERS_SID), repositoryFolderInfo, FileSystemRights.FullControl, AccessControlType.Allow);
        }

        svnClient.CreateRepository(targetPath);
        return new SubversionOperationResult(true);
      }
      catch (Exception ex)
      {
        Logger.WriteErrorFormat(LogSource.MSISetup, "RepositoryMaker.StartSilent error: {0}", ex);
        // The user message puts the exception's Message between literal "\line" markers rather
        // than newline characters.
        return new SubversionOperationResult(string.Format("Error during creating repository:\\line {0}\\line \\line See log for more details.", ex.Message));
      }
    }
  }
}
