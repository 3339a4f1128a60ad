/*
 * Licensing exception with a fixed message for a license this software does not support.
 */
namespace Licensing
{
	public class LicenseIsNotSupportedYetException : LicenseException
	{
    public LicenseIsNotSupportedYetException()
      :base("This license is not supported by the software.")
    {

    }
  }
}
