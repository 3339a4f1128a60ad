/*
 * Adapts the licensing facade to the add-in's UI contract. On start-up it checks the stored
 * licence and replaces an absent or invalid one with a generated evaluation licence. It then turns
 * the facade's traits and check result into display data with local-time dates and a readable type
 * name. Registration validates a name and key before storing them. Every public method catches all
 * exceptions, logging licence errors and passing others to the UI exception policy, so callers get
 * a fallback record or false instead of an exception.
 */
using System;
using System.Collections.Generic;
using Licensing;
using LicenseTypeEnum = Licensing.LicenseTraits.LicenseTypeEnum;
using Utils.Logging;

namespace Addin.UI
{
    public class PrirovanLicensingController : Addin.Logic.ILicensingController
    {
        /// <summary>
        /// Display names per licence type. Unknown shows as "Invalid", and that name is also used
        /// for the fallback record when checking fails.
        /// </summary>
        private readonly Dictionary<LicenseTypeEnum, string> licenseTypeNames;

        private ILicensingFacade licensingFacade;

        public PrirovanLicensingController(ILicensingFacade licensingFacade)
        {
            this.licensingFacade = licensingFacade;
            this.licenseTypeNames = GetLicenseTypeNames();
        }

        private Dictionary<LicenseTypeEnum, string> GetLicenseTypeNames()
        {
            return new Dictionary<LicenseTypeEnum, string>
            {
                {LicenseTypeEnum.Evaluation, "Evaluation"},
                {LicenseTypeEnum.Personal, "Personal"},
                {LicenseTypeEnum.Corporate, "Corporate"},
                {LicenseTypeEnum.Unknown, "Invalid"}
            };
        }

        /// <summary>
        /// Absent and invalid licences are both replaced by a freshly generated auto-evaluation
        /// licence, so the caller then sees a valid evaluation rather than Invalid.
        /// </summary>
        public Addin.Logic.UILicenseInformation HandleLicensing()
        {
            try
            {
                LicenseTraits licenseTraits;
                LicenseCheckResult licenseCheckResult;
                // When no licence is stored, the check is skipped entirely: a generated evaluation
                // licence is stored and reported as Valid straight away.
                if (this.licensingFacade.CheckIsLicenseAbsent())
                {
                    licenseTraits = this.licensingFacade.GenerateAndSetAutoEvaluationLicense();
                    licenseCheckResult = LicenseCheckResult.Valid;
                }
                else
                {
                    licenseCheckResult = this.licensingFacade.CheckCurrentLicense(out licenseTraits);
                    // Only Invalid triggers the fallback; expired results are passed
                    // through so the UI can report them.
                    if (licenseCheckResult == LicenseCheckResult.Invalid)
                    {
                        licenseTraits = this.licensingFacade.GenerateAndSetAutoEvaluationLicense();
                        licenseCheckResult = LicenseCheckResult.Valid;
                    }
                }
                // Translate runs inside the try, so a licence type missing from the name map
                // throws here and ends in the general catch below.
                return this.Translate(licenseTraits, licenseCheckResult);
            }
            catch (LicenseException ex)
            {
                // Licence errors are only logged, not shown; the caller still gets a fallback
                // record carrying the Unknown type's display name.
                Logger.WriteInfo(LogSource.SVNSharp, "While Checking License: " + ex.ToString());
                return Addin.Logic.UILicenseInformation.GetUnknown(this.licenseTypeNames[LicenseTypeEnum.Unknown]);
            }
            catch (Exception ex)
            {
                // Any other failure goes through the shared UI exception policy, and then the same
                // fallback record is returned.
                Addin.Logic.UIExceptionPolicy.HandleException(ex);
                return Addin.Logic.UILicenseInformation.GetUnknown(this.licenseTypeNames[LicenseTypeEnum.Unknown]);
            }
        }

        public bool Register(string userNameOrCompanyName, string licenseKey)
        {
            try
            {
                // Validation comes first, so a rejected name or key never reaches storage; once
                // the input is valid, the result of storing decides the return value.
                if (!this.licensingFacade.CheckIsNewLicenseValid(userNameOrCompanyName, licenseKey))
                {
                    return false;
                }
                return this.licensingFacade.SetNewLicense(userNameOrCompanyName, licenseKey);
            }
            catch (LicenseException ex)
            {
                Logger.WriteInfo(LogSource.SVNSharp, "While Checking License: " + ex.ToString());
                return false;
            }
            catch (Exception ex)
            {
                Addin.Logic.UIExceptionPolicy.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Performs the same validation that Register does, without storing anything.
        /// </summary>
        public bool CheckNameAndLicense(string name, string licenseKey)
        {
            try
            {
                return this.licensingFacade.CheckIsNewLicenseValid(name, licenseKey);
            }
            catch (LicenseException ex)
            {
                Logger.WriteInfo(LogSource.SVNSharp, "While Checking License: " + ex.ToString());
                return false;
            }
            catch (Exception ex)
            {
                Addin.Logic.UIExceptionPolicy.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds the UI record: status from the check result, display name from the map,
        /// evaluation flag from the type, and both optional dates converted to local time. For
        /// example, a UTC expiry at midnight becomes 02:00 on a machine two hours ahead of UTC; a
        /// missing date stays null.
        /// </summary>
        private Addin.Logic.UILicenseInformation Translate(LicenseTraits traits, LicenseCheckResult checkResult)
        {
            Addin.Logic.UILicenseInformation.UILicenseStatus licenseStatus = this.Translate(checkResult);
            string licenseTypeName = this.licenseTypeNames[traits.LicenseType];
            bool isEvaluation = traits.LicenseType == LicenseTypeEnum.Evaluation;
            string userOrCompanyName = traits.UserOrCompanyName;
            DateTime? expirationDate;
            if (!traits.ExpirationDate.HasValue)
            {
                DateTime? nullable = null;
                expirationDate = nullable;
            }
            else
            {
                expirationDate = new DateTime?(traits.ExpirationDate.Value.ToLocalTime());
            }
            DateTime? updatesExpirationDate;
            if (!traits.UpdatesExpirationDate.HasValue)
            {
                DateTime? nullable2 = null;
                updatesExpirationDate = nullable2;
            }
            else
            {
                updatesExpirationDate = new DateTime?(traits.UpdatesExpirationDate.Value.ToLocalTime());
            }
            return new Addin.Logic.UILicenseInformation(licenseStatus, licenseTypeName, isEvaluation, userOrCompanyName, expirationDate, updatesExpirationDate, traits.GenerationSoftwareVersion);
        }

        /// <summary>
        /// Any check result not listed here maps to Unknown.
        /// </summary>
        private Addin.Logic.UILicenseInformation.UILicenseStatus Translate(LicenseCheckResult checkResult)
        {
            // Each library result maps to the UI status of the same meaning; only LicenseOutdated
            // changes its name, becoming Outdated.
            switch (checkResult)
            {
                case LicenseCheckResult.Valid:
                    return Addin.Logic.UILicenseInformation.UILicenseStatus.Valid;
                case LicenseCheckResult.Invalid:
                    return Addin.Logic.UILicenseInformation.UILicenseStatus.Invalid;
                case LicenseCheckResult.LicenseOutdated:
                    return Addin.Logic.UILicenseInformation.UILicenseStatus.Outdated;
                case LicenseCheckResult.Expired:
                    return Addin.Logic.UILicenseInformation.UILicenseStatus.Expired;
                case LicenseCheckResult.RestrictedMajorUpdate:
                    return Addin.Logic.UILicenseInformation.UILicenseStatus.RestrictedMajorUpdate;
                case LicenseCheckResult.RestrictedMinorUpdateAfterUpdatesExpiration:
                    return Addin.Logic.UILicenseInformation.UILicenseStatus.RestrictedMinorUpdateAfterUpdatesExpiration;
                default:
                    return Addin.Logic.UILicenseInformation.UILicenseStatus.Unknown;
            }
        }
    }
}
