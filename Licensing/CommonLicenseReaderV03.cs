/*
 * Reads a signed license body. It Base64-decodes the body, verifies the DSA signature and keeps
 * only the signed message. It then reads the two-digit license type prefix and lets
 * LicenseReaderFactory pick the personal, corporate or evaluation reader for the rest.
 */
using SolbeRa.Licensing.Common;
using Licensing.Core;

namespace Licensing
{
    class CommonLicenseReaderV03 : ILicenseReader
    {
        private readonly ISignedMessageChecker signatureChecker;

        public CommonLicenseReaderV03(ISignedMessageChecker signatureChecker)
        {
            this.signatureChecker = signatureChecker;
        }


        public ILicenseStruct Read(string license)
        {
            var base64Converter = new Base64Converter();
            byte[] decodedBase64= base64Converter.ConvertFromBase64(license);
            // Verification runs before any text is parsed. A bad signature throws
            // InvalidSignatureException and nothing more is read.
            byte[] verifiedMessage = signatureChecker.CheckDsaSignatureAndGetMessage(decodedBase64);
            ByteStringConverter byteStringConverter = new ByteStringConverter();
            string licenseWithType = byteStringConverter.GetStringFromByteArray(verifiedMessage);
            ILicenseTypeStruct licenseTypeStruct = new LicenseTypeReader().ReadLicenseTypeFromLicenseString(licenseWithType);
            var licenseReaderFactory = new LicenseReaderFactory();
            ILicenseReader licenseReader = licenseReaderFactory.CreateReader(licenseTypeStruct.LicenseType);
            return licenseReader.Read(licenseTypeStruct.LicenseBody);
        }
    }
}
