/*
 * Picks the body reader for a signed license from its license type: personal, corporate or
 * evaluation. Any other value, including Unknown, throws DeveloperException rather than a format
 * exception.
 */
using Licensing.Core.Anonymous;
using Utils.Exceptions;

namespace Licensing
{
    internal class LicenseReaderFactory
    {
        public ILicenseReader CreateReader(LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.Personal:
                    return new AnonymousPersonalLicenseReader();
                case LicenseType.Corporate:
                    return new AnonymousCorporateLicenseReader();
                case LicenseType.Evaluation:
                    return new AnonymousEvaluationLicenseReader();
                default:
                    throw new DeveloperException("Unknown license type");
            }
        }

    }
}
