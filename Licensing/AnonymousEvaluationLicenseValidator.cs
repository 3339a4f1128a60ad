/*
 * Checks a parsed evaluation license in a fixed order (generation date, expiry, generating
 * software version) and returns the first failing AnonymousEvaluationLicenseCheckResult as an int,
 * or Valid.
 */
using System;
using Utils.Exceptions;
using Licensing.Core.Helpers;

namespace Licensing
{
    internal class AnonymousEvaluationLicenseValidator : ILicenseValidator
    {
        public int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDateUtc)
        {
            // A struct of another license type throws DeveloperException instead of producing a
            // result code.
            if (LicenseType.Evaluation != licenseStruct.LicenseType)
                throw new DeveloperException("Unknown license type");
            var dateTimeVersionConditionsHelper = new DateTimeVersionConditionsHelper();
            var evaluationLicenseStruct = (AnonymousEvaluationLicenseStruct) licenseStruct;
            if (dateTimeVersionConditionsHelper.IsLicenseGenerationDateIncorrect(evaluationLicenseStruct.GenerationDate, currentDateUtc))
                return (int) AnonymousEvaluationLicenseCheckResult.InvalidDate;
            // Compared by calendar date with a strict greater-than, so the license still passes on
            // its expiration day and fails from the next day.
            if (dateTimeVersionConditionsHelper.IsLicenseExpired(evaluationLicenseStruct.ExpirationDate, currentDateUtc))
                return (int)AnonymousEvaluationLicenseCheckResult.Expired;
            // Catches a license issued by a newer software version than the running one.
            if (dateTimeVersionConditionsHelper.IsLicenseGenerationSoftwareVersionNewerThanCurrentSoftwareVersion(
                evaluationLicenseStruct.GenerationSoftwareVersion, currentSoftwareVersion))
                return (int) AnonymousEvaluationLicenseCheckResult.SoftwareNeedsUpdate;
            return (int) AnonymousEvaluationLicenseCheckResult.Valid;
        }

        public Type LicenseCheckResultType
        {
            get { return typeof (AnonymousEvaluationLicenseCheckResult); }
        }
    }
}
