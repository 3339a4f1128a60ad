namespace Addin.Setup.CustomActionsConsole
{
    /// <summary>
    /// Texts the console writes to its log and puts in the exceptions it throws.
    /// </summary>
    internal static class LogMessages
    {
        public const string Begin = "Setup custom actions started.";
        public const string End = "Setup custom actions finished.";
        public const string DuplicateParameterFormat = "The parameter '{0}' is given more than once.";
        public const string InvalidInstallModeFormat = "'{0}' is not an install mode.";
        public const string InstallModeFormat = "Install mode: {0}.";
        public const string NotSupportedInstallModeFormat = "The install mode '{0}' is not supported; use /installmode=install, repair or remove.";
    }
}
