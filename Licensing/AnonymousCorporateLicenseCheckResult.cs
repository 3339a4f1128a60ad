/*
 * Names the outcomes a check of an anonymous corporate license can report, ending with Valid.
 */
namespace Licensing
{
    public enum AnonymousCorporateLicenseCheckResult
    {
        Unknown,
        InvalidDate,
        SoftwareNeedsUpdate, //software update needed
        SoftwareMajorUpdateNotAllowed,
        SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired,
        Valid
    }
}
