/*
 * Smallest contract shared by every license struct: it reports its license type.
 */
namespace Licensing
{
  public interface ILicenseStruct
  {
    LicenseType LicenseType {get;}
  }
}
