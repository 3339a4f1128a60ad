/*
 * Maps the integer results of the license validators onto the shared LicenseCheckResult enum. The
 * entry point takes the int plus the enum type reported by a validator's LicenseCheckResultType.
 * It casts the int to that enum and dispatches to a switch for that type. Several specific
 * outcomes collapse into one shared value, so the shared result carries less detail than the
 * validator's.
 */
using System;
using Utils.Exceptions;
using Licensing.Core.Anonymous;

namespace Licensing
{
    class LicenseCheckResultTraslator
    {
        /// <summary>
        /// The int is cast without a range check; a number outside the enum reaches the switch
        /// default and throws there.
        /// </summary>
        internal LicenseCheckResult Translate(int checkResult, Type licenseCheckResultType)
        {
            if (licenseCheckResultType == typeof (AutoEvaluationLicenseCheckResult))
                return Translate((AutoEvaluationLicenseCheckResult) checkResult);
            if (licenseCheckResultType == typeof (AnonymousEvaluationLicenseCheckResult))
                return Translate((AnonymousEvaluationLicenseCheckResult) checkResult);
            if (licenseCheckResultType == typeof(AnonymousPersonalLicenseCheckResult))
                return Translate((AnonymousPersonalLicenseCheckResult)checkResult);
            if (licenseCheckResultType == typeof(AnonymousCorporateLicenseCheckResult))
                return Translate((AnonymousCorporateLicenseCheckResult)checkResult);

            // The shared enum is not accepted as a validator result type; each validator must
            // declare its own result enum.
            if (licenseCheckResultType == typeof (LicenseCheckResult))
                throw new DeveloperException("Create specialized check result for validator.");
            // Any other type, such as a validator enum not listed above, ends in
            // NotSupportedException carrying both the value and the type.
            throw new NotSupportedException(
                string.Format("Unknown check result '{0}' with type '{1}'", checkResult, licenseCheckResultType));
        }

        /// <summary>
        /// Corporate outcomes: an impossible generation date and a license from newer software both
        /// become InvalidLicenseFormat, while the two update refusals and Valid keep their own
        /// meaning.
        /// </summary>
        private LicenseCheckResult Translate(AnonymousCorporateLicenseCheckResult result)
        {
            switch (result)
            {
                case AnonymousCorporateLicenseCheckResult.InvalidDate:return LicenseCheckResult.InvalidLicenseFormat;
                case AnonymousCorporateLicenseCheckResult.SoftwareNeedsUpdate: return LicenseCheckResult.InvalidLicenseFormat;
                case AnonymousCorporateLicenseCheckResult.SoftwareMajorUpdateNotAllowed: return LicenseCheckResult.SoftwareMajorUpdateNotAllowed;
                case AnonymousCorporateLicenseCheckResult.SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired: return LicenseCheckResult.SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired;
                case AnonymousCorporateLicenseCheckResult.Valid:return LicenseCheckResult.Valid;
                // Unlike the other switches, an unmapped corporate value throws
                // ArgumentOutOfRangeException naming the parameter.
                default: throw new ArgumentOutOfRangeException("result");
            }
        }
        /// <summary>
        /// Auto-evaluation outcomes: LicenseNeedsUpdate maps to TooOldLicenseVersion and
        /// InvalidDate to InvalidLicenseFormat.
        /// </summary>
        private LicenseCheckResult Translate(AutoEvaluationLicenseCheckResult result)
        {
            switch (result)
            {
                case AutoEvaluationLicenseCheckResult.Valid:
                    return LicenseCheckResult.Valid;
                case AutoEvaluationLicenseCheckResult.Expired:
                    return LicenseCheckResult.Expired;
                case AutoEvaluationLicenseCheckResult.InvalidDate:
                    return LicenseCheckResult.InvalidLicenseFormat;
                case AutoEvaluationLicenseCheckResult.LicenseNeedsUpdate:
                    return LicenseCheckResult.TooOldLicenseVersion;
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Evaluation outcomes: only Expired and Valid pass through unchanged, and the date and
        /// software-version failures both report InvalidLicenseFormat.
        /// </summary>
        private LicenseCheckResult Translate(AnonymousEvaluationLicenseCheckResult result)
        {
            switch (result)
            {
                case AnonymousEvaluationLicenseCheckResult.InvalidDate:
                    return LicenseCheckResult.InvalidLicenseFormat;
                case AnonymousEvaluationLicenseCheckResult.Expired:
                    return LicenseCheckResult.Expired;
                case AnonymousEvaluationLicenseCheckResult.SoftwareNeedsUpdate:
                    return LicenseCheckResult.InvalidLicenseFormat;
                case AnonymousEvaluationLicenseCheckResult.Valid:
                    return LicenseCheckResult.Valid;
                default:
                    throw new UnknownEnumValueException(result);
            }
        }

        /// <summary>
        /// Internal rather than private, so the personal mapping can be called directly with a
        /// typed value as well as through the int-based entry point.
        /// </summary>
        internal LicenseCheckResult Translate(AnonymousPersonalLicenseCheckResult result)
        {
            switch (result)
            {
                case AnonymousPersonalLicenseCheckResult.InvalidDate:return LicenseCheckResult.InvalidLicenseFormat;
                case AnonymousPersonalLicenseCheckResult.SoftwareMajorUpdateNotAllowed: return LicenseCheckResult.SoftwareMajorUpdateNotAllowed;
                case AnonymousPersonalLicenseCheckResult.SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired: return LicenseCheckResult.SoftwareMinorUpdateNotAllowedBecauseOfPeriodExpired;
                case AnonymousPersonalLicenseCheckResult.SoftwareNeedsUpdate: return LicenseCheckResult.InvalidLicenseFormat;
                case AnonymousPersonalLicenseCheckResult.Valid:return LicenseCheckResult.Valid;
                default: throw new UnknownEnumValueException(result);
            }
        }
    }
}
