/*
 * Lower-level licensing steps: generating an auto-evaluation license string, parsing a full
 * license string into a struct and its format version, and validating that struct for that
 * version.
 */
using Licensing;
using SolbeRa.Licensing.Common;

namespace Licensing
{
  public interface ILicensingService
  {
    string GenerateAutoEvaluationLicense(out AutoEvaluationLicenseStruct licenseStruct);
    ILicenseStruct GetLicenseStructFromString(string fullLicenseString, out int licenseVersion);
    LicenseCheckResult ValidateLicense(int licenseVersion, ILicenseStruct licenseStruct);

  }
}
