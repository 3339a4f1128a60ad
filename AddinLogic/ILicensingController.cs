/*
 * License handling, registration and checks by user or company name and license key.
 */
using Utils.Win32;

namespace Addin.Logic
{
    public interface ILicensingController
    {
        UILicenseInformation HandleLicensing();
        bool Register(string userNameOrCompanyName, string licenseKey);
        bool CheckNameAndLicense(string name, string licenseKey);
    }
}
