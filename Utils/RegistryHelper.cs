/*
 * Looks up the "MyVersionedDocuments" value for the product short name given at construction. It
 * passes both to Win32RegistryHelper.ReadHKCUSoftwareRegistryValue and returns that result.
 */
using Utils.Win32;

namespace Utils
{
    public class RegistryHelper
    {
        private const string VersionedDocumentsKeyName = "MyVersionedDocuments";
        private string productShortName;

        public RegistryHelper(string productShortName)
        {
            this.productShortName = productShortName;
        }

        public string ReadVersionedDocumentsKey()
        {
            return new Win32RegistryHelper().ReadHKCUSoftwareRegistryValue(productShortName, VersionedDocumentsKeyName);
        }
    }
}
