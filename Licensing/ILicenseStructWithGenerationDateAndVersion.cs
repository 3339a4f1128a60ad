/*
 * Exposes when a license was generated and by which software version.
 */
using System;

namespace Licensing
{
  public interface ILicenseStructWithGenerationDateAndVersion
  {
    DateTime GenerationDate {get;}
    Version GenerationSoftwareVersion { get;}
  }
}
