/*
 * Console entry point that parses key=value arguments into a hashtable, rejecting duplicate keys,
 * then reads /installmode and runs Install, Repair or Uninstall on a SetSecurity installer. A
 * missing or unrecognised mode throws. Errors are logged and rethrown, and the end marker is
 * always logged.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using System.IO;

using Utils;
using Utils.Logging;
using Utils.FileSystem;
using Addin.Setup.CustomActions;

namespace Addin.Setup.CustomActionsConsole
{
	internal static class Program
	{
		static void Main(string[] args)
		{
			// Runs before the try so the catch and finally can log; a failure here is not logged.
			PrepareLogger();

			Logger.WriteInfo(LogSource.Setup, LogMessages.Begin);
			try
			{
				if (args == null)
				{
					args = new string[] { };
				}

				Hashtable hashtableArguments = new Hashtable();
				Logger.WriteDebug(LogSource.Setup, "CustomActionsConsole parameters:");
				foreach (string arg in args)
				{
					// Key is the text before the first '=', value the text after it up to any
					// second '=': "/installmode=Repair" gives "/installmode" and "Repair".
					string key = arg.Split('=')[0];
					string value = arg.Split('=')[1];
					if (hashtableArguments.ContainsKey(key))
					{
						throw new ApplicationException(string.Format(LogMessages.DuplicateParameterFormat, key));
					}
					Logger.WriteDebugFormat(LogSource.Setup, "Name='{0}'; Value='{1}'", key, value);
					hashtableArguments.Add(key, value);
				}

				// The raw argument array, not the hashtable, is handed to the install context.
				SetSecurity installerSetSecurity = new SetSecurity(new InstallContext("SolbeRa.log", args));
				InstallMode installMode = InstallMode.Unknown;
				if (hashtableArguments.ContainsKey(Constants.InstallModeArgumentKey))
				{
					string installModeValue = hashtableArguments[Constants.InstallModeArgumentKey].ToString();
					// Case-insensitive, so "repair" matches; a number such as "7" also parses and
					// then falls to the default branch.
					if (!TypeHelper.TryParseEnum(installModeValue, out installMode))
					{
						throw new ApplicationException(string.Format(LogMessages.InvalidInstallModeFormat, installModeValue));
					}
				}

				switch (installMode)
				{
					case InstallMode.Install:
						Logger.WriteDebug(LogSource.Setup, string.Format(LogMessages.InstallModeFormat, installMode));
						installerSetSecurity.Install(new Hashtable());
						break;
					case InstallMode.Repair:
						Logger.WriteDebug(LogSource.Setup, string.Format(LogMessages.InstallModeFormat, installMode));
						installerSetSecurity.Repair(new Hashtable());
						break;
					case InstallMode.Remove:
						Logger.WriteDebug(LogSource.Setup, string.Format(LogMessages.InstallModeFormat, installMode));
						installerSetSecurity.Uninstall(new Hashtable());
						break;
					default:
						throw new ApplicationException(string.Format(LogMessages.NotSupportedInstallModeFormat, installMode));
				}
			}
			catch (Exception ex)
			{
				// Rethrown after logging so the process still fails; finally writes the end marker
				// either way.
				Logger.WriteException(LogSource.Setup, ex);
				throw;
			}
			finally
			{
				Logger.WriteInfo(LogSource.Setup, LogMessages.End);
			}
		}

		private static void PrepareLogger()
		{
            string path = FileSystemHelper.GetAssemblyFullName(Assembly.GetExecutingAssembly());
			string directory = Path.GetDirectoryName(path);
			Logger.Init(Path.Combine(directory, Constants.LogDefaultFileName), LogCategory.All);
		}
	}
}
