/*
 * Supplies the running software's version and that version's build date.
 */
using System;
namespace Licensing
{
    public interface ISoftwareVersionProvider
    {
        System.Version GetCurrentVersion();
        DateTime GetCurrentVersionBuildDate();
    }
}
