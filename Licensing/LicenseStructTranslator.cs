/*
 * Maps a parsed license record to the LicenseTraits summary shared by every license type.
 * Translate picks a private mapper from the record's LicenseType. Corporate licenses become
 * Permanent and personal licenses become UpdatesOnly; both have no overall expiry but carry an
 * updates expiry. Both evaluation kinds become TrialEvaluation with an expiry date and no updates
 * expiry. The user or company name is copied through unchanged in every case.
 */
using SolbeRa.Licensing.Common;
using Utils.Exceptions;
namespace Licensing
{
    public class LicenseStructTranslator
    {
        /// <summary>
        /// The cast in each case depends on LicenseType matching the record's concrete type; a
        /// mismatch throws InvalidCastException before the mapper's own type check runs.
        /// </summary>
        internal LicenseTraits Translate(ILicenseStruct licenseStruct, string userOrCompanyName)
        {
            switch (licenseStruct.LicenseType)
            {
                case LicenseType.AutoEvaluation:
                    return TranslateAutoEvaluation((AutoEvaluationLicenseStruct)licenseStruct, userOrCompanyName);
                case LicenseType.AnonymousEvaluation:
                    return TranslateAnonymousEvaluation((AnonymousEvaluationLicenseStruct)licenseStruct, userOrCompanyName);
                case LicenseType.AnonymousPersonal:
                    return TranslateAnonymousPersonal((Licensing.Core.Anonymous.AnonymousPersonalLicenseStruct)licenseStruct, userOrCompanyName);
                case LicenseType.AnonymousCorporate:
                    return TranslateAnonymousCorporate((Licensing.Core.Anonymous.AnonymousCorporateLicenseStruct)licenseStruct, userOrCompanyName);
            }

            // Reached for Unknown or any type without a mapper, so the record cannot be described.
            throw new UnsupportedLicenseFormatException();
        }

        /// <summary>
        /// Corporate: permanent use, with no ExpirationDate, and updates allowed until
        /// UpdateExpirationDate.
        /// </summary>
        private LicenseTraits TranslateAnonymousCorporate(Licensing.Core.Anonymous.AnonymousCorporateLicenseStruct licenseStruct, string userOrCompanyName)
        {
            LicenseTraits result = new LicenseTraits();
            // Each mapper re-checks the type, so a direct call with the wrong record is caught as
            // a programming error.
            if (licenseStruct.LicenseType != LicenseType.AnonymousCorporate)
            {
                throw new DeveloperException("Wrong license type");
            }
            result.LicenseType = LicenseTraits.LicenseTypeEnum.Permanent;
            result.ExpirationDate = null;
            result.GenerationDate = licenseStruct.GenerationDate;
            result.UpdatesExpirationDate = licenseStruct.UpdateExpirationDate;
            result.GenerationSoftwareVersion = licenseStruct.GenerationSoftwareVersion;
            result.UserOrCompanyName = userOrCompanyName;
            return result;
        }

        /// <summary>
        /// Personal: maps to UpdatesOnly. Like corporate, it has no overall expiry and keeps the
        /// updates expiry.
        /// </summary>
        private LicenseTraits TranslateAnonymousPersonal(Licensing.Core.Anonymous.AnonymousPersonalLicenseStruct licenseStruct, string userOrCompanyName)
        {
            LicenseTraits result = new LicenseTraits();
            if (licenseStruct.LicenseType != LicenseType.AnonymousPersonal)
            {
                throw new DeveloperException("Wrong license type");
            }
            result.LicenseType = LicenseTraits.LicenseTypeEnum.UpdatesOnly;
            result.ExpirationDate = null;
            result.GenerationDate = licenseStruct.GenerationDate;
            result.UpdatesExpirationDate = licenseStruct.UpdateExpirationDate;
            result.GenerationSoftwareVersion = licenseStruct.GenerationSoftwareVersion;
            result.UserOrCompanyName = userOrCompanyName;
            return result;
        }

        /// <summary>
        /// Anonymous evaluation: a trial with a hard expiry and no updates expiry.
        /// </summary>
        private LicenseTraits TranslateAnonymousEvaluation(AnonymousEvaluationLicenseStruct licenseStruct, string userOrCompanyName)
        {
            LicenseTraits result = new LicenseTraits();
            if (licenseStruct.LicenseType != LicenseType.AnonymousEvaluation)
            {
                throw new DeveloperException("Wrong license type");
            }
            result.LicenseType = LicenseTraits.LicenseTypeEnum.TrialEvaluation;
            result.ExpirationDate = licenseStruct.ExpirationDate;
            result.GenerationDate = licenseStruct.GenerationDate;
            result.UpdatesExpirationDate = null;
            result.GenerationSoftwareVersion = licenseStruct.GenerationSoftwareVersion;
            result.UserOrCompanyName = userOrCompanyName;
            return result;
        }

        /// <summary>
        /// Auto-evaluation is mapped the same way as anonymous evaluation, so callers cannot tell
        /// the two apart from the traits.
        /// </summary>
        private LicenseTraits TranslateAutoEvaluation(AutoEvaluationLicenseStruct licenseStruct, string userOrCompanyName)
        {
            LicenseTraits result = new LicenseTraits();
            if (licenseStruct.LicenseType != LicenseType.AutoEvaluation)
            {
                throw new DeveloperException("Wrong license type");
            }
            result.LicenseType = LicenseTraits.LicenseTypeEnum.TrialEvaluation;
            result.ExpirationDate = licenseStruct.ExpirationDate;
            result.GenerationDate = licenseStruct.GenerationDate;
            result.UpdatesExpirationDate = null;
            result.GenerationSoftwareVersion = licenseStruct.GenerationSoftwareVersion;
            result.UserOrCompanyName = userOrCompanyName;
            return result;
        }
    }
}
