/*
 * Names the outcomes a check of an auto-evaluation license can report.
 */
namespace Licensing
{
    internal enum AutoEvaluationLicenseCheckResult
    {
        Unknown,
        Valid,
        Expired,
        InvalidDate,
        LicenseNeedsUpdate
    }
}
