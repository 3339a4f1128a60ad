using System;

namespace Utils.Win32
{
	/// <summary>
	/// Callback used when enumerating top level windows.
	/// </summary>
	/// <param name="hWnd">Window handle.</param>
	/// <param name="lParam">User defined value.</param>
	/// <returns>True to continue enumeration.</returns>
	public delegate bool EnumWindowsProc(IntPtr hWnd, ref IntPtr lParam);
}
