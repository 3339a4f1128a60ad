/*
 * Immutable implementation of ILicenseTypeStruct. The constructor stores the type and the body,
 * and the read-only properties return them unchanged. It is a class, so it is a reference type
 * despite the name.
 */
using Licensing;

namespace Licensing.Core
{
	public class LicenseWithTypeStruct : ILicenseTypeStruct
	{
		private readonly LicenseType licenseType;
		private readonly string licenseBody;
		
		public LicenseWithTypeStruct(LicenseType type, string licenseBody)
		{
			licenseType = type;
			this.licenseBody = licenseBody;
		}

		public LicenseType LicenseType
		{
			get
			{
				return licenseType;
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
