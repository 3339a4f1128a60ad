using System;
using System.Reflection;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Text;
using Utils.Framework;
using Utils.Logging;

namespace Addin.Setup.CustomActions
{
    /// <summary>
    /// Creates security policy for the specified assemblies using Caspol tool.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    internal static class CaspolSecurityPolicyCreator
    {
        /// <summary>
        /// Adds the security policy for the specified assemblies and groups.
        /// </summary>
        /// <param name="machinePolicyLevel">
        /// If <see langword="true"/> then policy is added on the Machine level;
        /// If <see langword="false"/> then policy is added on the User level.
        /// </param>
        /// <param name="rootCodeGroupName">The root code group name. Groups are created to organize policy levels.</param>
        /// <param name="rootCodeGroupDescription">
        /// The root code group description. See <paramref name="rootCodeGroupName"/> for more info.
        /// </param>
        /// <param name="assemblyDir">Directory, containing the add-in assemblies.</param>
        /// <param name="assemblyNameList">Name of the assemblies.</param>
        /// <param name="addinCodeGroupName">The .Net add-in code group name.</param>
        /// <param name="addinCodeGroupDescription">The .Net add-in code group description.</param>
        /// <exception cref="ArgumentNullException">
        /// If any of the parameters is <see langword="null"/> or empty.
        /// </exception>
        /// <exception cref="ArgumentException">If <paramref name="assemblyNameList"/> is empty.</exception>
        /// <exception cref="IOException">
        /// If any assembly specified by the <paramref name="assemblyNameList"/> and <paramref name="assemblyDir"/>
        /// does not exist.
        /// </exception>
        internal static void AddSecurityPolicy(
            bool machinePolicyLevel,
            string rootCodeGroupName, string rootCodeGroupDescription,
            string assemblyDir,
            string[] assemblyNameList,
            string addinCodeGroupName, string addinCodeGroupDescription)
        {
            if (string.IsNullOrEmpty(rootCodeGroupName))
            {
                throw new ArgumentNullException("rootCodeGroupName", Messages.InvalidSolutionCodeGroupName);
            }
            if (string.IsNullOrEmpty(rootCodeGroupDescription))
            {
                throw new ArgumentNullException("rootCodeGroupDescription", Messages.InvalidSolutionCodeGroupDescription);
            }
            if (string.IsNullOrEmpty(assemblyDir))
            {
                throw new ArgumentNullException("assemblyDir", Messages.InvalidAssemblyDir);
            }
            if (string.IsNullOrEmpty(addinCodeGroupName))
            {
                throw new ArgumentNullException("addinCodeGroupName", Messages.InvalidAssemblyCodeGroupName);
            }
            if (string.IsNullOrEmpty(addinCodeGroupDescription))
            {
                throw new ArgumentNullException("addinCodeGroupDescription", Messages.InvalidAssemblyCodeGroupDescription);
            }
            if (assemblyNameList == null)
            {
                throw new ArgumentNullException("assemblyNameList", Messages.InvalidAssemblyNameList);
            }
            if (assemblyNameList.Length == 0)
            {
                throw new ArgumentException(Messages.EmptyAssemblyNameList);
            }
            // Every file is checked before any caspol call. A missing assembly therefore fails
            // before the policy has been changed at all.
            foreach (string assemblyName in assemblyNameList)
            {
                string path = Path.Combine(assemblyDir, assemblyName);
                if (!File.Exists(path))
                {
                    string message = string.Format(Messages.FileNotFoundFormat, path);
                    throw new IOException(message);
                }
            }

            // get the .NET framework folder path
            string frameworkFolder = FrameworkManager.GetFrameworkFolder();

            // create a code group for the assembly
            string addinInstallDirUrl = Path.Combine(assemblyDir, "*");

            string policyLevel;
            string codeGroupParent;

            //if we want to set security for all users...
            if (machinePolicyLevel)
            {
                policyLevel = "-m";
                // The machine level is rooted under My_Computer_Zone, while the user level is
                // rooted under All_Code. The same parent must be assumed when the group is later
                // found by name.
                codeGroupParent = "My_Computer_Zone";
            }
            else //only for current user...
            {
                policyLevel = "-u";
                codeGroupParent = "All_Code";
            }

            // The order matters. The root group must exist before the sub group is added under it,
            // and the sub group before the per-assembly groups.
            AddRootGroup(rootCodeGroupName, rootCodeGroupDescription, policyLevel, frameworkFolder, codeGroupParent);
            AddSubGroup(addinCodeGroupName, addinCodeGroupDescription, policyLevel, frameworkFolder, rootCodeGroupName, addinInstallDirUrl);

            foreach (string assemblyName in assemblyNameList)
            {
                string assemblyPath = Path.Combine(assemblyDir, assemblyName);

                // "None" is passed as the description of each assembly group.
                AddAssemblyGroup(assemblyPath, "None", policyLevel, frameworkFolder, addinCodeGroupName);
            }
        }

        private static void AddRootGroup(string rootGroupName, string rootGroupDescription, string policyLevel, string frameworkFolder, string parentCodeGroup)
        {
            // Try to set the policy assuming the group already exists:
            string arguments = policyLevel + " -q -cg \"" + EscapeQuoted(rootGroupName) + "\" -allcode Nothing";
            try
            {
                Logger.WriteInfo(LogSource.InstallerUtils, "Trying to set the security policy in the previously created group...");
                CasPolCommand.Execute(frameworkFolder, arguments);
            }
            catch (ApplicationException e)
            {
                /* 
			        The error occures when the group, in which we are trying to set the policy, does not exist, 
			        actually it's the only reason it to fail. In this case we need to try to execute the command to create the group
			        and then to set the policy in this group.
			    */
                Logger.WriteException(LogCategory.Warning, LogSource.InstallerUtils, e);

                Logger.WriteInfo(LogSource.InstallerUtils, "Trying to set the security policy in the newly created group...");
                Logger.WriteDebug(LogSource.InstallerUtils, "\tGroup name: " + rootGroupName);
                Logger.WriteDebug(LogSource.InstallerUtils, "\tParent name: " + parentCodeGroup);
                // An exception thrown inside this handler is not caught by the sibling catch
                // below. A failed creation therefore leaves the method as an unwrapped
                // ApplicationException rather than a SecurityException.
                arguments = policyLevel + " -q -ag " + parentCodeGroup + " -allcode Nothing -n \"" + EscapeQuoted(rootGroupName) + "\" -d \"" + EscapeQuoted(rootGroupDescription) + "\"";
                Logger.WriteDebug(LogSource.InstallerUtils, "\tArguments: " + arguments);
                CasPolCommand.Execute(frameworkFolder, arguments);
            }
            catch (Exception e)
            {
                string message = string.Format(Messages.SecurityCodeGroupCreationErrorFormat, rootGroupName, "Nothing");
                throw new SecurityException(message, e);
            }
        }

        private static void AddSubGroup(string groupName, string groupDescription, string policyLevel, string frameworkFolder, string parentCodeGroup, string solutionInstallationUrl)
        {
            try
            {
                // The URL condition grants Nothing. The group only narrows matching to the install
                // directory, and FullTrust is granted by the child groups alone.
                string arguments = policyLevel + " -q -ag \"" + EscapeQuoted(parentCodeGroup) + "\" -url \"" + EscapeQuoted(solutionInstallationUrl) + "\" Nothing -n \"" + EscapeQuoted(groupName) + "\" -d \"" + EscapeQuoted(groupDescription) + "\"";
                CasPolCommand.Execute(frameworkFolder, arguments);
            }
            catch (Exception e)
            {
                string message = string.Format(Messages.SecurityCodeGroupCreationErrorFormat, groupName, "Nothing");
                throw new SecurityException(message, e);
            }
        }

        private static void AddAssemblyGroup(string assemblyPath, string assemblyDescription, string policyLevel, string frameworkFolder, string parentCodeGroup)
        {
            string addinName = Path.GetFileName(assemblyPath);
            try
            {
                // get the assembly name:
                AssemblyName assemblyName = Assembly.LoadFile(assemblyPath).GetName();

                string arguments = policyLevel + " -q -ag \"" + EscapeQuoted(parentCodeGroup) + "\" -strong -file \"" + EscapeQuoted(assemblyPath) + "\" \"" + EscapeQuoted(assemblyName.Name) + "\" \"" + assemblyName.Version.ToString(4) + "\" FullTrust -n \"" + EscapeQuoted(addinName) + "\" -d \"" + EscapeQuoted(assemblyDescription) + "\"";

                Logger.WriteInfo(LogSource.InstallerUtils, arguments);

                CasPolCommand.Execute(frameworkFolder, arguments);
            }
            catch (Exception e)
            {
                string message = string.Format(Messages.SecurityCodeGroupCreationErrorFormat, addinName, "FullTrust");
                throw new SecurityException(message, e);
            }
        }

        /// <summary>
        /// Tries to removes the security policy for the specified code group.
        /// </summary>
        /// <param name="machinePolicyLevel">
        /// If <see langword="true"/> then policy is removed from the Machine level;
        /// If <see langword="false"/> then policy is removed from the User level.
        /// </param>
        /// <param name="solutionCodeGroupName">Name of the code group.</param>
        /// <returns>If <see langword="true"/> then policy was removed successfully.</returns>
        internal static bool TryRemoveSecurityPolicy(bool machinePolicyLevel, string solutionCodeGroupName)
        {
            Logger.WriteInfo(LogSource.InstallerUtils, "Trying to remove the security policy...");
            bool success = true;
            try
            {
                // Failures are logged and turned into false, so uninstall can go on when the group
                // is already gone or caspol fails.
                RemoveSecurityPolicy(machinePolicyLevel, solutionCodeGroupName);
            }
            catch (Exception e)
            {
                Logger.WriteException(LogSource.InstallerUtils, e);
                success = false;
            }
            return success;
        }

        private static void RemoveSecurityPolicy(bool machinePolicyLevel, string codeGroupName)
        {
            // get the .NET framework folder path
            string frameworkFolder = FrameworkManager.GetFrameworkFolder();

            // determine security policy level
            string policyLevel = null;

            if (machinePolicyLevel)
            {
                policyLevel = "-m";
            }
            else
            {
                policyLevel = "-u";
            }

            // produce command line
            string arguments = policyLevel + " -q -rg \"" + EscapeQuoted(codeGroupName) + "\"";

            // execute command
            try
            {
                CasPolCommand.Execute(frameworkFolder, arguments);
            }
            catch (Exception ex)
            {
                string message = string.Format(Messages.SecurityCodeGroupRemovingErrorFormat, codeGroupName, ex.Message);
                throw new SecurityException(message, ex);
            }
        }

        // Escapes a value placed between double quotes on a command line,
        // so that it is passed to the process as a single argument.
        private static string EscapeQuoted(string value)
        {
            // Null and empty values are returned unchanged. The surrounding quotes then yield an
            // empty argument.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder builder = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                // Backslashes are only counted at first, because their meaning depends on what
                // follows them. Only runs that precede a quote or the end of the value need
                // doubling.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // A run of n backslashes before a quote becomes 2n+1. For example, a\"b
                    // becomes a\\\"b, so the quote stays a literal character.
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }
                builder.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they do not escape the closing quote that the
            // caller appends. For example, C:\dir\ becomes C:\dir\\.
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }
    }
}
