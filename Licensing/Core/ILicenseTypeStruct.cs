/*
 * Pairs a license type with the license body text that goes with it.
 */
using Licensing;

namespace Licensing.Core
{
	public interface ILicenseTypeStruct
	{
		LicenseType LicenseType { get; }
		string LicenseBody { get; }
	}
}
