/*
 * Holds the data of an anonymous personal license: id, generation date and generation software
 * version through get/set properties. Its type getter always returns AnonymousPersonal.
 */
using System;
using SolbeRa.Licensing.Common;

namespace Licensing.Core.Anonymous
{
	public struct AnonymousPersonalLicenseStruct: ILicenseStruct, ILicenseStructWithId, ILicenseStructWithGenerationDateAndVersion
	{
    private int id;
    private DateTime generationDate;
    private Version generationSoftwareVersion;

    /// <summary>
    /// This limits updates, not use of the license. It is a public field that stays
    /// default(DateTime) until set, the same as the corporate struct.
    /// </summary>
    public DateTime UpdateExpirationDate;

    public LicenseType LicenseType
    {
      get
      {
        return LicenseType.AnonymousPersonal;
      }
    }

    public int Id
    {
      get
      {
        return id;
      }
      set
      {
        id = value;
      }
    }

    public DateTime GenerationDate
    {
      get
      {
        return generationDate;
      }
      set
      {
        generationDate = value;
      }
    }

    public System.Version GenerationSoftwareVersion
    {
      get
      {
        return generationSoftwareVersion;
      }
      set
      {
        generationSoftwareVersion = value;
      }
    }
	}
}
