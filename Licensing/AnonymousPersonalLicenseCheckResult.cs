/*
 * Names the outcomes a check of an anonymous personal license can report, ending with Valid.
 */
namespace Licensing
{
    public enum AnonymousPersonalLicenseCheckResult
    {
        Unknown,
        InvalidDate,
        SoftwareMajorUpdateNotAllowed,
        SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired,
        SoftwareNeedsUpdate, //software update needed
        Valid
    }
}
