/*
 * Persists the licence key and licensee name as two values under one per-user software registry
 * key, through a replaceable registry helper. Reading returns whatever both values hold. Writing
 * always stores the key but stores the name only when it is non-empty, so an empty name leaves any
 * earlier name in place.
 */
using Licensing;
using Utils.Win32;

namespace Addin.UI
{
    /// <summary>
    /// Keeps the licence key and licensee name as values under the current user's software registry
    /// key "SolbeRa".
    /// </summary>
    internal class RegistryLicenseKeyStorer : ILicenseInformationStorer
    {
        private const string LicenseKeyRegistryKeyName = "License";

        private const string UserNameRegistryKeyName = "LicensedTo";

        private Win32RegistryHelper registryHelper = new Win32RegistryHelper();

        /// <summary>
        /// Settable, so a different helper instance can be supplied instead of the default one.
        /// </summary>
        public Win32RegistryHelper RegistryHelper
        {
            get
            {
                return this.registryHelper;
            }
            set
            {
                this.registryHelper = value;
            }
        }

        public StoredLicenseInformation ReadLicenseInformation()
        {
            // Both values are read independently and passed on as found.
            string licenseKey = this.registryHelper.ReadHKCUSoftwareRegistryValue("SolbeRa", LicenseKeyRegistryKeyName);
            string userOrCompanyName = this.registryHelper.ReadHKCUSoftwareRegistryValue("SolbeRa", UserNameRegistryKeyName);
            return new StoredLicenseInformation(userOrCompanyName, licenseKey);
        }

        public void WriteLicenseInformation(StoredLicenseInformation licenseInformation)
        {
            if (!string.IsNullOrEmpty(licenseInformation.UserOrCompanyName))
            {
                this.registryHelper.WriteHKCUSoftwareRegistryValue("SolbeRa", UserNameRegistryKeyName, licenseInformation.UserOrCompanyName);
            }
            this.registryHelper.WriteHKCUSoftwareRegistryValue("SolbeRa", LicenseKeyRegistryKeyName, licenseInformation.Key);
        }
    }
}
