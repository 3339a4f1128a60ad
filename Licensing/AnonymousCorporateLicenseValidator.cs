/*
 * Checks a parsed corporate license against the current date, the running software version and the
 * build date. It returns the first failing AnonymousCorporateLicenseCheckResult as an int, or
 * Valid; LicenseCheckResultType names the enum that int belongs to.
 */
using System;
using Utils.Exceptions;
using Licensing.Core.Helpers;

namespace Licensing
{
    internal class AnonymousCorporateLicenseValidator : ILicenseValidator
    {
        public int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDateUtc)
        {
            if (LicenseType.Corporate != licenseStruct.LicenseType)
                throw new DeveloperException("Unknown license type");
            var dateTimeVersionConditionsHelper = new DateTimeVersionConditionsHelper();
            var corporateLicenseStruct = (Core.Anonymous.AnonymousCorporateLicenseStruct)licenseStruct;
            if (dateTimeVersionConditionsHelper.IsLicenseGenerationDateIncorrect(corporateLicenseStruct.GenerationDate, currentDateUtc))
                return (int)AnonymousCorporateLicenseCheckResult.InvalidDate;
            if (dateTimeVersionConditionsHelper.IsLicenseGenerationSoftwareVersionNewerThanCurrentSoftwareVersion(
                corporateLicenseStruct.GenerationSoftwareVersion, currentSoftwareVersion))
                return (int)AnonymousCorporateLicenseCheckResult.SoftwareNeedsUpdate;
            
            // Reached only when the license version is not newer than the running one, so a lower
            // major here means the software is on a later major release than the license was
            // issued for.
            if (dateTimeVersionConditionsHelper.IsLicenseMajorVersionTooOld(
                corporateLicenseStruct.GenerationSoftwareVersion, currentSoftwareVersion))
                return (int)AnonymousCorporateLicenseCheckResult.SoftwareMajorUpdateNotAllowed;
            // By now the majors are equal. Example: a license generated with 2.3, software 2.5 and
            // an update expiration one day before the build date give the minor-update result.
            // Expiration on or after the build date, or software 2.3.x, stays Valid.
            if (dateTimeVersionConditionsHelper.IsLicenseMinorVersionTooOld(
                corporateLicenseStruct.GenerationSoftwareVersion, currentSoftwareVersion) &&
                dateTimeVersionConditionsHelper.AreUpdatesExpired(corporateLicenseStruct.UpdateExpirationDate, softwareBuildDateUtc))
                return (int)AnonymousCorporateLicenseCheckResult.SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired;

            return (int)AnonymousCorporateLicenseCheckResult.Valid;
        }

        public Type LicenseCheckResultType
        {
            get { return typeof (AnonymousCorporateLicenseCheckResult); }
        }
    }
}
