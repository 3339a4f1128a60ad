/*
 * Handles license formats 1 and 2 only far enough to recognise them. The version number can be
 * read, but generating, writing, reading a body and validating all throw
 * UnsupportedLicenseFormatException.
 */
using System;
using SolbeRa.Licensing.Common;

namespace Licensing
{
    internal class LicenseLogicV0102 : ISpecificVersionLicenseLogic
    {
        private readonly int version;

        public LicenseLogicV0102(int version)
        {
            // Any other number throws, so an instance always reports 1 or 2.
            if (version != 1 && version != 2) throw new ArgumentOutOfRangeException("version");
            this.version = version;
        }

        public int Version
        {
            get { return version; }
        }
        public AutoEvaluationLicenseStruct GenerateAutoEvaluationStruct(DateTime currentDateUtc, Version currentSoftwareVersion)
        {
            throw new UnsupportedLicenseFormatException();
        }

        public string WriteAutoEvaluation(AutoEvaluationLicenseStruct licenseStruct)
        {
            throw new UnsupportedLicenseFormatException();
        }

        public ILicenseVersionStruct ReadVersion(string fullLicenseString)
        {
            // Input needs at least two characters; shorter text makes Substring throw
            // ArgumentOutOfRangeException.
            string versionString = fullLicenseString.Substring(0, 2);

            int version;
            if (!int.TryParse(versionString, out version))
                throw new UnsupportedLicenseFormatException();
            // Example: "02XYZ" gives version 2 with body "XYZ"; the boolean argument is always
            // true here.
            return new LicenseVersionStruct(version,
                                            true,
                                            fullLicenseString.Substring(versionString.Length));
        }

        public ILicenseStruct ReadBody(ILicenseVersionStruct fullLicenseString)
        {
            throw new UnsupportedLicenseFormatException();
        }

        public int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDate)
        {
            throw new UnsupportedLicenseFormatException();
        }
    }
}
