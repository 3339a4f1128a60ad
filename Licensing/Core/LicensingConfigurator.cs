/*
 * Builds the licensing facade with one ISpecificVersionLicenseLogic per license-format version,
 * keyed 1, 2 and 3. Versions 1 and 2 share the LicenseLogicV0102 class, and version 3 gets a DSA
 * checker built from the public key XML.
 */
using System.Collections.Generic;
using Licensing.Core.Helpers;

namespace Licensing.Core
{
    public class LicensingConfigurator
    {
        public LicensingFacade CreateLicensingFacade(IDateProvider dateProvider,
            ISoftwareVersionProvider softwareVersionProvider,
            ILicenseInformationStorer licenseKeyStorer,
            string xmlPublicKey)
        {
            var licenseLogics = new Dictionary<int, ISpecificVersionLicenseLogic>();
            licenseLogics.Add(1, new LicenseLogicV0102(1));
            licenseLogics.Add(2, new LicenseLogicV0102(2));
            var messageChecker = new DsaSignedMessageChecker();
            // The key is loaded before the checker reaches LicenseLogicV03, because signature
            // checks need it.
            messageChecker.InitializeFromXmlString(xmlPublicKey);
            licenseLogics.Add(3, new LicenseLogicV03(messageChecker));
            var licensingService = new LicensingService(dateProvider, softwareVersionProvider, licenseLogics);
            return new LicensingFacade(licensingService, licenseKeyStorer, new LicenseStructTranslator());
        }
    }
}
