/*
 * Plain data that describes a license for callers. The facade returns it from auto-evaluation
 * generation and passes it out from the current-license check.
 */
using System;

namespace Licensing
{
	public struct LicenseTraits
	{
		public enum LicenseTypeEnum
		{
			Unknown,
			Evaluation,
			Personal,
			Corporate,
			/// <summary>
			/// These aliases reuse the values above. For example, UpdatesOnly equals Personal,
			/// which is 2.
			/// </summary>
			TrialEvaluation = Evaluation,
			UpdatesOnly = Personal,
			Permanent = Corporate
		}
		public LicenseTypeEnum LicenseType;
		public string UserOrCompanyName;
		/// <summary>
		/// The dates are nullable, so any of them can be left unset.
		/// </summary>
		public DateTime? ExpirationDate;
    public DateTime? GenerationDate;
    public DateTime? UpdatesExpirationDate;
    public Version GenerationSoftwareVersion;
		public Exception Exception;
	}
}
