/*
 * Implements license format version 3. Auto-evaluation licenses are generated here and written as
 * Base64 text behind a version header. Reading takes the header first; ReadBody then picks the
 * unsigned or the signature-checking reader from the header's flag. Validate hands the parsed
 * struct to the validator chosen for its license type.
 */
using System;
using SolbeRa.Licensing.Common;
using Utils.Exceptions;
using Licensing.Core;
using Licensing.Core.Helpers;
using Licensing.Core.Factories;

namespace Licensing
{
    class LicenseLogicV03 : ISpecificVersionLicenseLogic
    {
        /// <summary>
        /// Already initialized checker, passed to the signed-body reader on every ReadBody call.
        /// </summary>
        private readonly DsaSignedMessageChecker signatureChecker;

        public LicenseLogicV03(DsaSignedMessageChecker signatureChecker)
        {
            this.signatureChecker = signatureChecker;
        }

        public int Version { get { return 3; } }
        public AutoEvaluationLicenseStruct GenerateAutoEvaluationStruct(DateTime currentDateUtc, Version currentSoftwareVersion)
        {
            return new AutoEvaluationGenerator().Generate(currentDateUtc, currentSoftwareVersion);
        }
        public string WriteAutoEvaluation(AutoEvaluationLicenseStruct licenseStruct)
        {
            string licenseWithoutVersion =
                    new AutoEvaluationLicenseWriterV03().Write(licenseStruct);
            // The written body is wrapped with this logic's version number, 3, and a true flag
            // before LicenseVersionWriter adds the header.
            return new LicenseVersionWriter().WriteLicenseWithVersion(
                new LicenseVersionStruct(Version,
                                         true,
                                         licenseWithoutVersion));
        }
        public ILicenseVersionStruct ReadVersion(string fullLicenseString)
        {
            // The first four characters of the text are taken as the Base64 header; the remainder
            // becomes the body.
            return new LicenseVersionReader().ReadLicenseWithVersion(fullLicenseString);
        }
        public ILicenseStruct ReadBody(ILicenseVersionStruct licenseVersionStruct)
        {
            var readerFactory = new CommonLicenseReaderFactory();
            ILicenseReader reader = readerFactory.CreateReader(licenseVersionStruct, signatureChecker);
            return reader.Read(licenseVersionStruct.LicenseBody);
        }

        public int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDate)
        {
            // Returns only the int result; the matching enum type comes from the validator's
            // LicenseCheckResultType, which this method does not return.
            return new LicenseValidatorFactory().CreateValidator(licenseStruct.LicenseType).
                                                 Validate(licenseStruct, currentDateUtc, currentSoftwareVersion, softwareBuildDate);
        }
    }
}
