/*
 * Finds the install folder of the .NET runtime through the native GetRequestedRuntimeInfo call. It
 * asks for version 2.0.50727 and allows upgrading to a newer installed runtime.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Utils.Win32;

namespace Utils.Framework
{
    public static class FrameworkManager
    {
        public static string GetFrameworkFolder()
        {
            var currentVersion = new Version(2, 0, 50727);
            return GetRuntimeInstallationDirectory(currentVersion, true);
        }

        private static string GetRuntimeInstallationDirectory(Version version, bool upgradeVersion)
        {
            // ToString(3) gives "v2.0.50727", the "v"-prefixed form passed to the native call.
            var runtimeVersion = ("v" + version.ToString(3));
            RuntimeInfo flags = RuntimeInfo.DoNotShowErrorDialog;
            if (upgradeVersion)
            {
                flags |= RuntimeInfo.UpgradeVersion;
            }

            var buffer = new StringBuilder(270);
            // The capacity is the length of the longest possible version string.
            var version2 = new StringBuilder("v65535.65535.65535".Length);

            uint cchBuffer;
            uint cchVersion;

            int result = NativeMethods.GetRequestedRuntimeInfo(null, runtimeVersion, null, 0, flags, buffer,
                                                               (uint) buffer.Capacity, out cchBuffer, version2,
                                                               (uint) version2.Capacity, out cchVersion);
            // A failing HRESULT becomes a managed exception. On success, the returned directory
            // and version name are combined into the folder path.
            Marshal.ThrowExceptionForHR(result);
            return Path.Combine(buffer.ToString(), version2.ToString());
        }
    }
}
