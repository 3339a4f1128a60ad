using System;
using System.Windows.Forms;

namespace Utils.Win32
{
	/// <summary>
	/// Wrapper for window handles.
	/// </summary>
	public class Hwnd : IWin32Window
	{
		/// <summary>
		/// Window handle.
		/// </summary>
		private readonly IntPtr hwnd;

		/// <summary>
		/// Initializes a new instance of the Utils.Win32.Hwnd class.
		/// </summary>
		/// <param name="handle">Handle to a window.</param>
		public Hwnd(IntPtr handle)
		{
			// The handle is neither checked nor owned; IntPtr.Zero is accepted.
			this.hwnd = handle;
		}

		/// <summary>
		/// Gets window handle.
		/// </summary>
		public IntPtr Handle {
			get { return this.hwnd;
			}
		}

		/// <summary>
		/// Creates a Utils.Win32.Hwnd from a specified System.IntPtr handle.
		/// </summary>
		/// <param name="handle">A Win32 window handle.</param>
		/// <returns>A Utils.Win32.Hwnd that represents the specified handle.</returns>
		public static Hwnd FromHandle(IntPtr handle)
		{
			return new Hwnd(handle);
		}
	}
}
