/*
 * Describes a license body together with its format version and auto-evaluation flag.
 */
using System;

namespace Licensing
{
	public interface ILicenseVersionStruct
	{
		int Version { get; }
    
    string LicenseBody { get; }
    
    bool IsAutoEvaluation { get;}
	}
}
