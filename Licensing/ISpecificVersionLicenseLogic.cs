/*
 * One license-format version's logic: it generates and writes auto-evaluation keys, reads a key in
 * two steps and validates the result. LicensingService calls ReadVersion first, checks the version
 * it reports, and then passes that result to ReadBody. Validate returns an integer that the caller
 * translates with the matching validator's result enum.
 */
using System;
using SolbeRa.Licensing.Common;
namespace Licensing
{
    public interface ISpecificVersionLicenseLogic
    {
        /// <summary>
        /// Key under which this logic is stored and ordered in LicensingService.
        /// </summary>
        int Version { get; }
        AutoEvaluationLicenseStruct GenerateAutoEvaluationStruct(DateTime currentDateUtc, Version currentSoftwareVersion);
        string WriteAutoEvaluation(AutoEvaluationLicenseStruct licenseStruct);
        ILicenseStruct ReadBody(ILicenseVersionStruct fullLicenseString);
        int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDate);
        ILicenseVersionStruct ReadVersion(string fullLicenseString);
    }
}
