/*
 * Argument key, log file name and install modes; Unknown marks a missing mode.
 */
namespace Addin.Setup.CustomActionsConsole
{
	internal static class Constants
	{
		public const string InstallModeArgumentKey = "/installmode";
		public const string LogDefaultFileName = "install.log";
	}

	internal enum InstallMode
	{
		Unknown,
		Install,
		Repair,
		Remove
	}
}
