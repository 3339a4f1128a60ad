/*
 * Contract for turning a license struct into its string form.
 */
namespace Licensing
{
	public interface ILicenseWriter
	{
    string Write(ILicenseStruct licenseStruct);
	}
}
