/*
 * Holds the data of an anonymous evaluation license. The id, generation date and software version
 * sit behind plain get/set properties. The license type getter is hard-wired, so every instance
 * reports AnonymousEvaluation whatever its field values are.
 */
using System;
using SolbeRa.Licensing.Common;

namespace Licensing
{
  public struct AnonymousEvaluationLicenseStruct: ILicenseStruct, ILicenseStructWithId, ILicenseStructWithGenerationDateAndVersion
  {
    private int id;
    private DateTime generationDate;
    private Version generationSoftwareVersion;

    /// <summary>
    /// This is a public field, not a property, so it stays default(DateTime) until it is assigned.
    /// </summary>
    public DateTime ExpirationDate;

    public LicenseType LicenseType
    {
      get
      {
        return LicenseType.AnonymousEvaluation;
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
