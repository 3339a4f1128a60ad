/*
 * The possible outcomes of a license check.
 */
namespace Licensing
{
  public enum LicenseCheckResult
  {
    Unknown,
    Valid,
    Expired,
    LicenseOutdated,
    RestrictedMajorUpdate,
		RestrictedMinorUpdateAfterUpdatesExpiration,
    Invalid,
    /// <summary>
    /// Each alias shares the value of an earlier member, so InvalidLicenseFormat equals Invalid and
    /// the two cannot be told apart at runtime.
    /// </summary>
    InvalidLicenseFormat = Invalid,
    TooOldLicenseVersion = LicenseOutdated,
    SoftwareMajorUpdateNotAllowed = RestrictedMajorUpdate,
    SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired = RestrictedMinorUpdateAfterUpdatesExpiration
	}
}
