/*
 * Reports the running product's version and build date to the licensing library, read from global
 * product information.
 */
using System;
using Licensing;

namespace Addin.UI
{
    internal class SoftwareVersionProvider : ISoftwareVersionProvider
    {
        public Version GetCurrentVersion()
        {
            return global::ProductInfo.Version;
        }

        public DateTime GetCurrentVersionBuildDate()
        {
            return global::ProductInfo.BuildDate;
        }
    }
}
