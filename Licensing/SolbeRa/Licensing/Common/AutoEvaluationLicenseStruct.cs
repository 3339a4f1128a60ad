/*
 * Auto-evaluation license data held in public fields, with no id. Its type is always
 * AutoEvaluation, and GenerateAutoEvaluationLicense fills one through its out parameter.
 */
using System;
using Licensing;

namespace SolbeRa.Licensing.Common
{
  public struct AutoEvaluationLicenseStruct: ILicenseStruct
  {
    public DateTime ExpirationDate;
    public DateTime GenerationDate;
    public Version GenerationSoftwareVersion;

    public LicenseType LicenseType
    {
      get
      {
        return LicenseType.AutoEvaluation;
      }
    }
  }
}
