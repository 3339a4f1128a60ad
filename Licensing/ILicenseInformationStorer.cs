/*
 * Reads and writes the stored license information as a whole.
 */
namespace Licensing
{
    public interface ILicenseInformationStorer
    {
        StoredLicenseInformation ReadLicenseInformation();
        void WriteLicenseInformation(StoredLicenseInformation licenseInformation);
    }
}
