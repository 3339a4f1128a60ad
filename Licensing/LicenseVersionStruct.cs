/*
 * Immutable value holding a license body, its format version and whether it is an auto-evaluation
 * license. LicenseVersionWriter encodes the version and the flag as a header in front of the body.
 */
using System;

namespace Licensing
{
	public struct LicenseVersionStruct : ILicenseVersionStruct
	{
		private readonly int version;
		private readonly string licenseBody;
    private readonly bool isAutoEvaluation;

		public LicenseVersionStruct(int version, bool isAutoEvaluation, string licenseBody)
		{
			this.version = version;
			this.licenseBody = licenseBody;
		  this.isAutoEvaluation = isAutoEvaluation;
		}

		public int Version
		{
			get
			{
				return version;
			}
		}

    public bool IsAutoEvaluation
    {
      get
      {
        return isAutoEvaluation;
      }
    }

    public string LicenseBody
		{
			get
			{
				return licenseBody;
			}
		}
	}
}
