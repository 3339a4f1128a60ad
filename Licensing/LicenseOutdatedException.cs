/*
 * Licensing exception with a fixed message for an outdated license.
 */
namespace Licensing
{
	public class LicenseOutdatedException: LicenseException
	{
		public LicenseOutdatedException()
			:base("Outdated license!")
		{
		}
	}
}
