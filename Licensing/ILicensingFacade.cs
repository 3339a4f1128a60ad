/*
 * Licensing operations for the application: checking the stored license, testing or setting a
 * name/key pair, and creating an auto-evaluation license. CheckCurrentLicense gives its details
 * through the out parameter.
 */
using Licensing;

namespace Licensing
{
  public interface ILicensingFacade
	{
    LicenseCheckResult CheckCurrentLicense(out LicenseTraits licenseTraits);
    bool CheckIsLicenseAbsent();
    bool CheckIsNewLicenseValid(string userOrCompanyName, string licenseKey);
    bool SetNewLicense(string userOrCompanyName, string licenseKey);
    LicenseTraits GenerateAndSetAutoEvaluationLicense();
		}
  }
