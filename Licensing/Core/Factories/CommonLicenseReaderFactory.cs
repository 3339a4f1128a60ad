/*
 * Chooses the reader for a version-3 body from the header's auto-evaluation flag. Flagged bodies
 * get the unsigned reader; all others get the signature-checking reader.
 */
using Licensing.Core.Helpers;

namespace Licensing.Core.Factories
{
    internal class CommonLicenseReaderFactory
    {
        public ILicenseReader CreateReader(ILicenseVersionStruct licenseVersionStruct,
            DsaSignedMessageChecker signatureChecker)
        {
            if (licenseVersionStruct.IsAutoEvaluation)
                return new AutoEvaluationLicenseReaderV03();
            return new CommonLicenseReaderV03(signatureChecker);
        }
    }
}
