/*
 * Checks a license against the current UTC date, the software version and the build date, and
 * returns an integer result.
 */
using System;

namespace Licensing
{
  public interface ILicenseValidator
	{
    int Validate(ILicenseStruct licenseStruct, DateTime currentDateUtc, Version currentSoftwareVersion, DateTime softwareBuildDateUtc);
    Type LicenseCheckResultType { get;}
	}
}
