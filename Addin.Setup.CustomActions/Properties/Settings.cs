namespace Addin.Setup.CustomActions.Properties
{
    /// <summary>
    /// The setup's application settings: default folders of the working copy and the repository, with
    /// the %MYDOCUMENTS% and %SYSTEMDRIVE% placeholders that SetSecurity expands.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("%MYDOCUMENTS%/My Versioned Documents")]
        public string DefaultWorkingCopyDirectoryPath
        {
            get { return (string)this["DefaultWorkingCopyDirectoryPath"]; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("%MYDOCUMENTS%/My Versioned Documents Repository")]
        public string DefaultRepositoryPath
        {
            get { return (string)this["DefaultRepositoryPath"]; }
        }
    }
}
