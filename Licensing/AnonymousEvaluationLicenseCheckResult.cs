/*
 * Names the outcomes a check of an anonymous evaluation license can report.
 */
namespace Licensing
{
    internal enum AnonymousEvaluationLicenseCheckResult
    {
        Unknown,
        InvalidDate,
        Expired,
        SoftwareNeedsUpdate,
        Valid
    }
}
