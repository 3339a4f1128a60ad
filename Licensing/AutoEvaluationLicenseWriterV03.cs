/*
 * Reverses AutoEvaluationLicenseReaderV03: it writes the struct body, prefixes the license type,
 * converts the text to bytes and encodes them as Base64.
 */
namespace Licensing
{
    class AutoEvaluationLicenseWriterV03 : ILicenseWriter
    {
        public string Write(ILicenseStruct licenseStruct)
        {
            ILicenseWriter reader = new AutoEvaluationLicenseWriter();
            string licenseWithType = 
                new LicenseTypeWriter().WriteLicenseWithType(licenseStruct.LicenseType, reader.Write(licenseStruct));
            byte[] licenseAsByteArray = new ByteStringConverter().GetByteArrayFromString(licenseWithType);
            return new Base64Converter().ConvertToBase64(licenseAsByteArray);
        }
    }
}
