/*
 * Read-only license details for display: status, type name, evaluation flag, licensee, expiry and
 * update-expiry dates, and generation version.
 */
using System;

namespace Addin.Logic
{
	public struct UILicenseInformation
	{
		public enum UILicenseStatus
		{
			Unknown, Valid, Expired, Outdated, RestrictedMajorUpdate,
			RestrictedMinorUpdateAfterUpdatesExpiration, Invalid
		}

		public readonly UILicenseStatus LicenseStatus;
		public readonly string LicenseTypeName;
		public readonly bool IsEvaluationLicense;
		public readonly DateTime? ExpirationDate;
		public readonly string LicensedTo;
		public readonly DateTime? UpdatesExpirationDate;
		public readonly Version GenerationVersion;

		public UILicenseInformation(UILicenseStatus licenseStatus, string licenseType, 
									bool isEvaluationLicense,
							string licensedTo, DateTime? expirationDate, 
							DateTime? updatesExpirationDate, Version genVersion)
		{
			// Assigning a default value first clears every field, so the struct is fully assigned
			// before the explicit assignments run.
			this = new UILicenseInformation();
			LicenseStatus = licenseStatus;
			LicenseTypeName = licenseType;
			IsEvaluationLicense = isEvaluationLicense;
			LicensedTo = licensedTo;
			ExpirationDate = expirationDate;
			UpdatesExpirationDate = updatesExpirationDate;
			GenerationVersion = genVersion;
		}

		/// <summary>
		/// Only Valid counts. Expired, Outdated, both restricted statuses, Invalid and Unknown all
		/// give false.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return LicenseStatus == UILicenseStatus.Valid;
			}
		}

		/// <summary>
		/// Builds an Unknown license that keeps only the type name. The licensee, both dates and
		/// the version are null, and the evaluation flag is false, so IsValid is false.
		/// </summary>
		public static UILicenseInformation GetUnknown(string unknownLicenseTypeName)
		{
			return new UILicenseInformation(UILicenseStatus.Unknown, unknownLicenseTypeName, false, null, null, null, null);
		}
	}
}
