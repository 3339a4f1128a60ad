using SolbeRa.Licensing.Common;
using SolbeRa.Utils;
namespace Licensing
{
    internal class AutoEvaluationLicenseWriter : ILicenseWriter
    {
        /// <summary>
        /// Field order and widths must stay in step with
        /// AutoEvaluationLicenseReader.LicenseStringPattern, or written keys will fail to read
        /// back.
        /// </summary>
        internal const string LicenseKeyFormat =
                    "{0:0000}" + "{1:00}" + "{2:00}"
                    + "{3:0000}" + "{4:00}" + "{5:00}"
                    + "{6:000}" + "{7:000}" + "{8:000}" + "{9:0000000}";
        /// <summary>
        /// Upper bound for major, minor and build, which each get three digits in the key.
        /// </summary>
        internal const int MaxVersion123 = 999;
        /// <summary>
        /// Upper bound passed for the revision component.
        /// </summary>
        internal const int MaxVersion4 = 99999999;
        
        public string Write(ILicenseStruct licenseStruct)
        {
            string result;
            try 
            {
                var autoEvalLicenseStruct = (AutoEvaluationLicenseStruct)licenseStruct;
                var versionHelper = new DateTimeVersionHelper();
                // Version limits are checked before formatting, so an out-of-range part fails here
                // instead of producing a key of the wrong width.
                versionHelper.EnsureVersionIsValid(autoEvalLicenseStruct.GenerationSoftwareVersion, MaxVersion123, MaxVersion4);

                result = string.Format(
                        LicenseKeyFormat,
                        autoEvalLicenseStruct.ExpirationDate.Year,
                        autoEvalLicenseStruct.ExpirationDate.Month,
                        autoEvalLicenseStruct.ExpirationDate.Day,
                        autoEvalLicenseStruct.GenerationDate.Year,
                        autoEvalLicenseStruct.GenerationDate.Month,
                        autoEvalLicenseStruct.GenerationDate.Day,
                        autoEvalLicenseStruct.GenerationSoftwareVersion.Major,
                        autoEvalLicenseStruct.GenerationSoftwareVersion.Minor,
                        autoEvalLicenseStruct.GenerationSoftwareVersion.Build,
                        autoEvalLicenseStruct.GenerationSoftwareVersion.Revision);
            }
            catch (InvalidValueException ex)
            {
                // Range failures surface to callers as a format exception, as they do in the
                // reader.
                throw new UnsupportedLicenseFormatException(ex);
            }
            return result;
        }
    }
}
