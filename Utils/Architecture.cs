using System;

namespace Utils
{
	/// <summary>
	/// The bitness of the running process, as shown in product names ("32bit" or "64bit").
	/// </summary>
	public static class Architecture
	{
		public static string Bitness
		{
			get { return IntPtr.Size == 8 ? "64bit" : "32bit"; }
		}
	}
}
