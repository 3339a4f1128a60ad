/*
 * Checks a parsed personal license in a fixed order: generation date, then a license from newer
 * software, then major and minor version limits. It returns the first failing
 * AnonymousPersonalLicenseCheckResult as an int, or Valid.
 */
using System;
using Utils.Exceptions;
using Licensing.Core.Helpers;

namespace Licensing
{
    internal class AnonymousPersonalLicenseValidator : ILicenseValidator
    {
        public int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDateUtc)
        {
            // A struct of another license type throws DeveloperException instead of returning a
            // result code.
            if (LicenseType.Personal != licenseStruct.LicenseType)
                throw new DeveloperException("Unknown license type");
            var dateTimeVersionConditionsHelper = new DateTimeVersionConditionsHelper();
            var personalLicenseStruct = (Core.Anonymous.AnonymousPersonalLicenseStruct)licenseStruct;
            if (dateTimeVersionConditionsHelper.IsLicenseGenerationDateIncorrect(personalLicenseStruct.GenerationDate, currentDateUtc))
                return (int)AnonymousPersonalLicenseCheckResult.InvalidDate;
            if (dateTimeVersionConditionsHelper.IsLicenseGenerationSoftwareVersionNewerThanCurrentSoftwareVersion(
                personalLicenseStruct.GenerationSoftwareVersion, currentSoftwareVersion))
                return (int)AnonymousPersonalLicenseCheckResult.SoftwareNeedsUpdate;

            // The earlier check ensures the license version is not above the running one, so a
            // lower major means the software moved to a later major release.
            if (dateTimeVersionConditionsHelper.IsLicenseMajorVersionTooOld(
                personalLicenseStruct.GenerationSoftwareVersion, currentSoftwareVersion))
                return (int) AnonymousPersonalLicenseCheckResult.SoftwareMajorUpdateNotAllowed;
            // Majors are equal by now. A minor upgrade is refused only when the update expiration
            // date is before the build date. Example: generated with 4.1, running 4.2, built after
            // the expiration day, gives the minor-update result.
            if (dateTimeVersionConditionsHelper.IsLicenseMinorVersionTooOld(
                    personalLicenseStruct.GenerationSoftwareVersion, currentSoftwareVersion) &&
                dateTimeVersionConditionsHelper.AreUpdatesExpired(personalLicenseStruct.UpdateExpirationDate, softwareBuildDateUtc))
                return (int) AnonymousPersonalLicenseCheckResult.SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired;
            return (int) AnonymousPersonalLicenseCheckResult.Valid;
        }

        public Type LicenseCheckResultType
        {
            get { return typeof (AnonymousPersonalLicenseCheckResult); }
        }
    }
}
