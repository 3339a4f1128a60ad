/*
 * Decodes an auto-evaluation license from Base64 to bytes to text, strips the two-digit license
 * type prefix and hands the rest to AutoEvaluationLicenseReader. Unlike CommonLicenseReaderV03, it
 * checks no signature.
 */
using Licensing.Core;


namespace Licensing
{
    class AutoEvaluationLicenseReaderV03 : ILicenseReader
    {
        public ILicenseStruct Read(string licenseString)
        {
            byte[] decodedBase64 = new Base64Converter().ConvertFromBase64(licenseString);
            string licenseWithType = new ByteStringConverter().GetStringFromByteArray(decodedBase64);
            ILicenseTypeStruct licenseTypeStruct = new LicenseTypeReader().ReadLicenseTypeFromLicenseString(licenseWithType);
            return new AutoEvaluationLicenseReader().Read(licenseTypeStruct.LicenseBody);
        }

    }
}
