/*
 * Date and version predicates used by the license validators. Date checks compare calendar dates
 * only. The current or build time first goes through DateTimeVersionHelper.ConvertDateTimeToUtc,
 * while license-side dates are used as given.
 */
using System;
using SolbeRa.Utils;

namespace Licensing.Core.Helpers
{
    internal sealed class DateTimeVersionConditionsHelper
    {
        /// <summary>
        /// A license-format version lower than the latest supported one is outdated, a higher one
        /// is unsupported yet, and an equal one is neither.
        /// </summary>
        public bool IsLicenseVersionOutdated(int versionFromLicense, int latestSupportedLicenseVersion)
        {
            return versionFromLicense < latestSupportedLicenseVersion;
        }

        public bool IsLicenseVersionUnsupportedYet(int versionFromLicense, int latestSupportedLicenseVersion)
        {
            return versionFromLicense > latestSupportedLicenseVersion;
        }

        public bool WasSoftwareUpdatedSinceLicenseGeneration(Version generationSoftwareVersion, Version currentSoftwareVersion)
        {
            return generationSoftwareVersion < currentSoftwareVersion;
        }

        /// <summary>
        /// A license generated today passes; one dated tomorrow or later is rejected.
        /// </summary>
        public bool IsLicenseGenerationDateIncorrect(DateTime generationDateUtc, DateTime currentDateTimeUtc)
        {
            DateTime currentDateUtc = new DateTimeVersionHelper().ConvertDateTimeToUtc(currentDateTimeUtc).Date;
            return generationDateUtc.Date > currentDateUtc;
        }

        /// <summary>
        /// Strict comparison, so the expiration day itself still counts as valid.
        /// </summary>
        public bool IsLicenseExpired(DateTime expirationDateUtc, DateTime currentDateTimeUtc)
        {
            DateTime currentDateUtc = new DateTimeVersionHelper().ConvertDateTimeToUtc(currentDateTimeUtc).Date;
            return currentDateUtc > expirationDateUtc.Date;
        }

        /// <summary>
        /// Only Major is compared: 2.9 against 3.0 is too old, while 3.0 against 2.9 is not.
        /// </summary>
        public bool IsLicenseMajorVersionTooOld(Version generationSoftwareVersion, Version currentSoftwareVersion)
        {
            return generationSoftwareVersion.Major < currentSoftwareVersion.Major;
        }

        /// <summary>
        /// Ignores Major, so 3.1 against 2.4 returns true although 3.1 is newer; callers must first
        /// ensure the majors match.
        /// </summary>
        public bool IsLicenseMinorVersionTooOld(Version generationSoftwareVersion, Version currentSoftwareVersion)
        {
            return generationSoftwareVersion.Minor < currentSoftwareVersion.Minor;
        }

        /// <summary>
        /// A build made on the update expiration day is still covered; only builds from the next
        /// day on count as expired.
        /// </summary>
        public bool AreUpdatesExpired(DateTime updatesExpiration, DateTime softwareBuildDate)
        {
            DateTime softwareBuildUtcDate = new DateTimeVersionHelper().ConvertDateTimeToUtc(softwareBuildDate).Date;
            return updatesExpiration.Date < softwareBuildUtcDate;
        }

        public bool IsLicenseGenerationSoftwareVersionNewerThanCurrentSoftwareVersion(Version generationSoftwareVersion, Version currentSoftwareVersion)
        {
            return generationSoftwareVersion > currentSoftwareVersion;
        }
    }
}
