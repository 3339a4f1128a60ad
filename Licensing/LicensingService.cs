/*
 * Front end for license handling, holding one format logic per version number along with a clock
 * and a software-version source. Generation always uses the logic with the highest version key.
 * Parsing tries each logic from the highest key down and returns the first record that reads and
 * passes the version checks, together with the version number taken from the key. ValidateLicense
 * must then be called with that version number to pick the same logic. It converts the logic's
 * integer result into a LicenseCheckResult using the result enum of the validator for the license
 * type.
 */
using System;
using System.Collections.Generic;
using Licensing.Core.Helpers;
using SolbeRa.Licensing.Common;
using SolbeRa.Utils;
namespace Licensing
{
    internal class LicensingService : ILicensingService
    {
        private readonly VersionedCollection<ISpecificVersionLicenseLogic> versionedLogics;
        private readonly IDateProvider dateProvider;
        private readonly ISoftwareVersionProvider softwareVersionProvider;

        public LicensingService(
            IDateProvider dateProvider,
            ISoftwareVersionProvider softwareVersionProvider,
            IDictionary<int, ISpecificVersionLicenseLogic> logics)
        {
            if (dateProvider == null)
            {
                throw new ArgumentNullException("dateProvider");
            }
            if (softwareVersionProvider == null)
            {
                throw new ArgumentNullException("softwareVersionProvider");
            }
            if (logics == null)
            {
                throw new ArgumentNullException("logics");
            }
            // An empty set is rejected so that GetLatestItem never returns null in this class.
            if (logics.Count == 0)
            {
                throw new ArgumentOutOfRangeException("logics");
            }

            this.dateProvider = dateProvider;
            this.softwareVersionProvider = softwareVersionProvider;
            this.versionedLogics = new VersionedCollection<ISpecificVersionLicenseLogic>(logics);
        }

        public string GenerateAutoEvaluationLicense(out AutoEvaluationLicenseStruct licenseStruct)
        {
            // The current UTC date and software version fix the generation date, expiry and
            // stamped version of the new license.
            licenseStruct = this.versionedLogics.GetLatestItem()
                .GenerateAutoEvaluationStruct(this.dateProvider.GetCurrentDateUtc(), this.softwareVersionProvider.GetCurrentVersion());
            // The same latest logic writes the key, so its format matches the record just
            // generated.
            return this.versionedLogics.GetLatestItem().WriteAutoEvaluation(licenseStruct);
        }

        /// <summary>
        /// Compares the version read from the key with the key of the logic trying to read it, and
        /// aborts that attempt with a specific exception if the license is too old or too new for
        /// it.
        /// </summary>
        internal void DoVersionChecks(int versionFromLicense, int specificVersion)
        {
            DateTimeVersionConditionsHelper conditionsHelper = new DateTimeVersionConditionsHelper();
            if (conditionsHelper.IsLicenseVersionOutdated(versionFromLicense, specificVersion))
            {
                throw new LicenseOutdatedException();
            }
            if (conditionsHelper.IsLicenseVersionUnsupportedYet(versionFromLicense, specificVersion))
            {
                throw new LicenseIsNotSupportedYetException();
            }
        }

        public ILicenseStruct GetLicenseStructFromString(string fullLicenseString, out int licenseVersion)
        {
            // Newest logic first, so a key readable by several logics is parsed by the most recent
            // one that accepts it.
            var reverseEnumerator = this.versionedLogics.GetReverseEnumerator();
            LicensingExceptionRecorder exceptionRecorder = new LicensingExceptionRecorder();
            exceptionRecorder.StartRecordingExceptions();
            while (reverseEnumerator.MoveNext())
            {
                try
                {
                    ISpecificVersionLicenseLogic logic = reverseEnumerator.Current;
                    var versionStruct = logic.ReadVersion(fullLicenseString);
                    // Runs before ReadBody, so a version mismatch stops the attempt before the
                    // body is parsed.
                    DoVersionChecks(versionStruct.Version, reverseEnumerator.Key);
                    var licenseStruct = logic.ReadBody(versionStruct);
                    // The returned number is the version stated in the key, which ValidateLicense
                    // later uses as the lookup key.
                    licenseVersion = versionStruct.Version;
                    return licenseStruct;
                }
                catch (Exception exception)
                {
                    // Every failure is recorded and the loop moves on to the next older logic, so
                    // one logic rejecting the key does not end the search.
                    exceptionRecorder.RecordException(exception);
                }
            }
            // After every logic has failed, the recorder is asked to replay the first recorded
            // exception; the generic format exception below follows that call.
            exceptionRecorder.PlayFirstRecordedExceptionIfExist();
            throw new UnsupportedLicenseFormatException();
        }

        public LicenseCheckResult ValidateLicense(int licenseVersion, ILicenseStruct licenseStruct)
        {
            // An unknown version number throws KeyNotFoundException from the underlying
            // SortedList.
            var specificVersionLicenseLogic = this.versionedLogics.GetItemByKey(licenseVersion);
            var licenseCheckResult = specificVersionLicenseLogic.Validate(
                licenseStruct,
                this.dateProvider.GetCurrentDateUtc(),
                this.softwareVersionProvider.GetCurrentVersion(),
                this.softwareVersionProvider.GetCurrentVersionBuildDate());

            var licenseValidatorFactory = new LicenseValidatorFactory();
            // This validator is used only to learn which enum the integer result belongs to.
            var validator = licenseValidatorFactory.CreateValidator(licenseStruct.LicenseType);
            var licenseCheckResultTraslator = new LicenseCheckResultTraslator();
            return licenseCheckResultTraslator.Translate(licenseCheckResult, validator.LicenseCheckResultType);
        }
    }
}
