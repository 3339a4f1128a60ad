/*
 * Holds P/Invoke declarations only: each method binds the export of the same name in the named
 * system DLL. Declarations that take strings use CharSet.Unicode, so the wide-character entry
 * points are called. The BOOL returns are marshalled as 4-byte Win32 BOOLs.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Utils.Win32
{
	/// <summary>
	/// Windows API declarations (user32, kernel32, mscoree) used by the helpers.
	/// </summary>
	public static class NativeMethods
	{
		/// <summary>
		/// Passing lParam by ref hands native code the address of the caller's IntPtr, so the
		/// callback receives a pointer it can write results through.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, ref IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		/// <summary>
		/// Returns the number of characters copied. nMaxCount includes the terminating null and
		/// must not exceed the StringBuilder's capacity.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowPlacement(IntPtr hWnd, out WindowPlacement lpwndpl);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetWindowPlacement(IntPtr hWnd, ref WindowPlacement lpwndpl);

		[DllImport("kernel32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

		/// <summary>
		/// Returns an HRESULT, where zero means success. The buffer sizes are counted in
		/// characters.
		/// </summary>
		[DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
		public static extern int GetRequestedRuntimeInfo(string pExe, string pwszVersion, string pConfigurationFile,
			uint startupFlags, RuntimeInfo runtimeInfoFlags, StringBuilder pDirectory, uint dwDirectory,
			out uint dwDirectoryLength, StringBuilder pVersion, uint cchBuffer, out uint dwLength);
	}
}
