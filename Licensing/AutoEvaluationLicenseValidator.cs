/*
 * Checks an auto-evaluation license against the current UTC date and returns the outcome as the
 * integer value of AutoEvaluationLicenseCheckResult. The generation-date check runs first, so a
 * license that fails both checks reports InvalidDate rather than Expired. LicenseCheckResultType
 * gives callers the enum type needed to turn the returned integer back into a result.
 */
using System;
using Licensing.Core.Helpers;
using SolbeRa.Licensing.Common;
using Utils.Exceptions;
namespace Licensing
{
    internal class AutoEvaluationLicenseValidator : ILicenseValidator
    {
        public int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDateUtc)
        {
            // Passing any other license type is a programming error, not a bad license, so it
            // raises DeveloperException.
            if (LicenseType.AutoEvaluation != licenseStruct.LicenseType)
            {
                throw new DeveloperException("Unknown license type");
            }

            // The cast relies on the type check above.
            AutoEvaluationLicenseStruct autoEvaluationStruct = (AutoEvaluationLicenseStruct)licenseStruct;
            var dateTimeVersionConditionsHelper = new DateTimeVersionConditionsHelper();
            if (dateTimeVersionConditionsHelper.IsLicenseGenerationDateIncorrect(autoEvaluationStruct.GenerationDate, currentDateUtc))
            {
                return (int)AutoEvaluationLicenseCheckResult.InvalidDate;
            }
            if (dateTimeVersionConditionsHelper.IsLicenseExpired(autoEvaluationStruct.ExpirationDate, currentDateUtc))
            {
                return (int)AutoEvaluationLicenseCheckResult.Expired;
            }
            return (int)AutoEvaluationLicenseCheckResult.Valid;
        }

        /// <summary>
        /// Callers pass this type along with the integer from Validate to translate the result.
        /// </summary>
        public Type LicenseCheckResultType
        {
            get
            {
                return typeof(AutoEvaluationLicenseCheckResult);
            }
        }
    }
}
