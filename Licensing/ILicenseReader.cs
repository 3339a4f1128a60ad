/*
 * Contract for parsing a license string into a license struct.
 */
using Licensing;

namespace Licensing
{
	public interface ILicenseReader
	{
    ILicenseStruct Read(string licenseString);
	}
}
