/*
 * Holds the data of an anonymous corporate license: id, generation date and generation software
 * version through get/set properties. Its type getter always returns AnonymousCorporate.
 */
using System;
using SolbeRa.Licensing.Common;

namespace Licensing.Core.Anonymous
{
	public struct AnonymousCorporateLicenseStruct: ILicenseStruct, ILicenseStructWithId, ILicenseStructWithGenerationDateAndVersion
	{
    private int id;
    private DateTime generationDate;
    private Version generationSoftwareVersion;

    /// <summary>
    /// This is an update expiration date, not a license expiration date like the evaluation struct
    /// has. It is a public field that stays default(DateTime) until set.
    /// </summary>
    public DateTime UpdateExpirationDate;

    public LicenseType LicenseType
    {
      get
      {
        return LicenseType.AnonymousCorporate;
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
