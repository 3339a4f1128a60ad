/*
 * Creates a new validator for a license type on each call. The validator is used by
 * LicensingService only for its LicenseCheckResultType. Types with no validator, such as Unknown,
 * raise DeveloperException.
 */
using Utils.Exceptions;
namespace Licensing
{
    internal class LicenseValidatorFactory
    {
        public ILicenseValidator CreateValidator(LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.AutoEvaluation:
                    return new AutoEvaluationLicenseValidator();
                case LicenseType.AnonymousPersonal:
                    return new AnonymousPersonalLicenseValidator();
                case LicenseType.AnonymousCorporate:
                    return new AnonymousCorporateLicenseValidator();
                case LicenseType.AnonymousEvaluation:
                    return new AnonymousEvaluationLicenseValidator();
            }
            throw new DeveloperException("Unknown license type");
        }
    }
}
