/*
 * Holds a license key with an optional user or company name. The key-only constructor leaves the
 * name null, and ToString prints both on one line.
 */
namespace Licensing
{
    public struct StoredLicenseInformation
    {
        public string UserOrCompanyName;
        public string Key;

        public StoredLicenseInformation(string userOrCompanyName, string licenseKey)
        {
            UserOrCompanyName = userOrCompanyName;
            Key = licenseKey;
        }

        public StoredLicenseInformation(string licenseKey) : this(null, licenseKey)
        {
        }

        public override string ToString()
        {
            return string.Format("U/C: {0}, key: {1}", UserOrCompanyName, Key);
        }
    }
}
