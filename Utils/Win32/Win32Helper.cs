using System;
using System.Diagnostics;
using Utils.Logging;

namespace Utils.Win32
{
	/// <summary>
	/// Win32 helper class.
	/// </summary>
	public class Win32Helper
	{
		/// <summary>
		/// Checks if the current process is 64-bit.
		/// </summary>
		/// <returns></returns>
		public static bool Is64BitProcess()
		{
			// A pointer is 8 bytes in a 64-bit process and 4 bytes in a 32-bit one.
			return IntPtr.Size == 8;
		}

		/// <summary>
		/// Gets a value indicating whether current OS is 64-bit.
		/// </summary>
		/// <returns></returns>
		public static bool? Is64BitOS()
		{
			if (Is64BitProcess())
			{
				return true;
			}

			// A 32-bit process running under WOW64 means the OS is 64-bit; a null result means the
			// check failed.
			return IsWow64Process(Process.GetCurrentProcess().Handle);
		}

		/// <summary>
		/// Checks if the given process is WOW64.
		/// </summary>
		/// <param name="handle"></param>
		/// <returns></returns>
		public static bool? IsWow64Process(IntPtr handle)
		{
			bool is64BitOS = false;
			// The version check skips the native call on Windows versions below 5.1 and returns
			// false there.
			if (Environment.OSVersion.Version >= new Version(5, 1))
			{
				bool isWow64Process;
				if (!NativeMethods.IsWow64Process(handle, out isWow64Process))
				{
					Logger.WriteError(LogSource.Utils, "Native method IsWow64Process fails.");
					return null;
				}

				is64BitOS = isWow64Process;
			}

			return is64BitOS;
		}
	}
}
