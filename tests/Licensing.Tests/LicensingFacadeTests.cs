/*
 * Drives the licensing facade with the test class itself acting as storage, clock and version
 * source, so each test controls the stored record and today's date through plain fields. The
 * facade receives only a DSA public key. Auto evaluation licenses therefore come from the facade,
 * and a hand-built key whose signature does not verify is used to check refusal. The tests check
 * that an evaluation license is stored and valid, that it expires on day thirty, and that a
 * refused key leaves the stored record as it was.
 */
using System;
using System.Security.Cryptography;
using Licensing;
using Licensing.Core;
using Utils;
using Xunit;

namespace Licensing.Tests
{
    public class LicensingFacadeTests : ILicenseInformationStorer, IDateProvider, ISoftwareVersionProvider
    {
        // Public half only: the private half is dropped with the provider, so nothing here can sign.
        private static readonly string PublicKey = CreatePublicKey();

        /// <summary>
        /// Backing field for the storer interface; it starts null, and the first test expects the
        /// facade to report the license as absent in that state.
        /// </summary>
        private StoredLicenseInformation stored;
        /// <summary>
        /// Fixed UTC clock read by GetCurrentDateUtc. xUnit builds a new instance for each test, so
        /// each test starts here and moves time with AddDays.
        /// </summary>
        private DateTime today = new DateTime(2024, 3, 10, 15, 0, 0, DateTimeKind.Utc);
        private readonly LicensingFacade facade;

        public LicensingFacadeTests()
        {
            // Passing this three times makes the test class the storer, the date provider and the
            // version provider at once.
            this.facade = new LicensingConfigurator().CreateLicensingFacade(this, this, this, PublicKey);
        }

        private static string CreatePublicKey()
        {
            using (var dsa = new DSACryptoServiceProvider(1024))
            {
                // false exports only the public parameters to the XML string.
                return dsa.ToXmlString(false);
            }
        }

        public StoredLicenseInformation ReadLicenseInformation() { return this.stored; }
        public void WriteLicenseInformation(StoredLicenseInformation information) { this.stored = information; }
        public DateTime GetCurrentDateUtc() { return this.today; }
        public Version GetCurrentVersion() { return new Version(1, 2, 3, 4); }
        public DateTime GetCurrentVersionBuildDate() { return new DateTime(2024, 1, 1); }

        [Fact]
        public void AutoEvaluationIsStoredAndValid()
        {
            Assert.True(this.facade.CheckIsLicenseAbsent());
            // The returned traits are kept so their expiration date can be compared with what a
            // later check reads back from storage.
            LicenseTraits generated = this.facade.GenerateAndSetAutoEvaluationLicense();

            Assert.False(this.facade.CheckIsLicenseAbsent());
            LicenseTraits traits;
            Assert.Equal(LicenseCheckResult.Valid, this.facade.CheckCurrentLicense(out traits));
            Assert.Equal(LicenseTraits.LicenseTypeEnum.Evaluation, traits.LicenseType);
            Assert.Equal(generated.ExpirationDate, traits.ExpirationDate);
            // The auto evaluation license carries no user or company name.
            Assert.Null(traits.UserOrCompanyName);
        }

        [Fact]
        public void AutoEvaluationExpiresAfterThirtyDays()
        {
            this.facade.GenerateAndSetAutoEvaluationLicense();
            LicenseTraits traits;

            // Generated at 15:00 on the 10th: 29 days later the license is still Valid, and one
            // more day (30 in all) gives Expired.
            this.today = this.today.AddDays(29);
            Assert.Equal(LicenseCheckResult.Valid, this.facade.CheckCurrentLicense(out traits));
            this.today = this.today.AddDays(1);
            Assert.Equal(LicenseCheckResult.Expired, this.facade.CheckCurrentLicense(out traits));
        }

        [Fact]
        public void UnsignedKeyIsRefusedAndNotStored()
        {
            this.facade.GenerateAndSetAutoEvaluationLicense();
            // Snapshot of the stored record; the final Equal shows the refused key did not replace
            // it.
            StoredLicenseInformation before = this.stored;
            // A non-evaluation version 3 key whose body carries a made-up signature.
            byte[] message = new ByteStringConverter().GetByteArrayFromString("04" + new string('7', 30));
            // Forty bytes valued 1 to 40, the size of a 1024-bit DSA signature, so the length fits
            // but the content cannot verify.
            byte[] signature = new byte[40];
            for (int i = 0; i < signature.Length; i++)
            {
                signature[i] = (byte)(i + 1);
            }
            // The signature bytes go first, then the message, and the joined bytes are base64
            // encoded as the key body.
            string body = Convert.ToBase64String(new ByteArraysMerger().Merge(signature, message));
            // The version writer wraps the body with version 3 into the key string that
            // SetNewLicense accepts.
            string key = new LicenseVersionWriter().WriteLicenseWithVersion(new LicenseVersionStruct(3, false, body));

            Assert.Throws<InvalidSignatureException>(() => this.facade.SetNewLicense("Someone", key));
            Assert.Equal(before, this.stored);
        }
    }
}
