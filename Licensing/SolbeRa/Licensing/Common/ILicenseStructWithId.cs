/*
 * Gives a license struct a numeric id that can be read and written.
 */
namespace SolbeRa.Licensing.Common
{
  public interface ILicenseStructWithId
  {
    int Id {get; set;}
  }
}
