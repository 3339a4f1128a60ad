using System;
using System.Windows.Forms;
using System.Text;
using Utils.Processes;
using System.Diagnostics;
using System.Collections.Generic;

namespace Utils.Win32
{
	/// <summary>
	/// Helper class for Win32 windows manipulation.
	/// </summary>
	public sealed class Win32WindowHelper
	{
		/// <summary>
		/// Synchronization object.
		/// </summary>
		private readonly object syncObj = new object();

		/// <summary>
		/// Method to get window handle by an application caption.
		/// </summary>
		/// <param name="windowName">Application caption.</param>
		/// <returns>Null if there is no currently active window with given caption.</returns>
		public static Hwnd GetWindowByName(string windowName)
		{
			List<Process> processes = ProcessHelper.GetProcessesByWindowTitle(windowName);
			if (processes.Count == 0)
			{
				return null;
			}

			// When several processes match, only the first is used, and its main window handle may
			// be zero.
			return Hwnd.FromHandle(processes[0].MainWindowHandle);
		}

		/// <summary>
		/// Private method to find window handle.
		/// </summary>
		/// <param name="application">Application to get window handle for.</param>
		/// <returns>Window handle.</returns>
		public IWin32Window GetWin32Window(IWin32Application application)
		{
			lock (syncObj)
			{
				// A fresh GUID caption makes the target window unique among top-level windows.
				string uniqueCaption = Guid.NewGuid().ToString();
				string oldCaption = application.Caption;
				application.Caption = uniqueCaption;

				// process windows from caption
				EnumWindowsProc callback = new ProcessWindowMethodClass(uniqueCaption).ProcessWindow;
				IntPtr windowHandle = IntPtr.Zero;
				// The callback writes the top-level handle into windowHandle and stops the enumeration
				// on the first match.
				NativeMethods.EnumWindows(callback, ref windowHandle);
				if (windowHandle != IntPtr.Zero)
				{
					// The caption is restored on every path that returns normally.
					application.Caption = oldCaption;
					return new Hwnd(windowHandle);
				}

				// then try to find window by class name and caption
				windowHandle = NativeMethods.FindWindow("OpusApp", uniqueCaption);
				application.Caption = oldCaption;

				return new Hwnd(windowHandle);
			}
		}

		private class ProcessWindowMethodClass
		{
			private readonly string uniqueCaption;

			public ProcessWindowMethodClass(string uniqueCaption)
			{
				this.uniqueCaption = uniqueCaption;
			}

			/// <summary>
			/// Private enum filter process.
			/// </summary>
			/// <param name="hwnd"></param>
			/// <param name="lParam"></param>
			/// <returns></returns>
			public bool ProcessWindow(IntPtr hwnd, ref IntPtr lParam)
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(255);

				// Titles longer than 255 characters are cut short, but a GUID still fits in a
				// short caption.
				NativeMethods.GetWindowText(hwnd, stringBuilder, 255);
				if (stringBuilder.ToString().IndexOf(this.uniqueCaption) == -1)
				{
					return true;
				}

				// get parent window
				for (IntPtr parent = hwnd; parent != IntPtr.Zero; parent = NativeMethods.GetParent(hwnd))
				{
					hwnd = parent;
				}

				lParam = hwnd;
				return false;
			}
		}
	}
}
