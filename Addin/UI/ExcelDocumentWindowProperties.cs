/*
 * Adapts one Excel document window and the application's command bars to the add-in's
 * window-properties interface. View, zoom and the Excel frame's position and size are read and
 * written through ExcelHacks.SafeCall, so each COM access runs under Excel's UI culture. Restore
 * bounds go through the Win32 window-placement calls on a native handle, and ribbon tab selection
 * is passed to a RibbonHelper over the command bars. Dispose releases both COM pointers, after
 * which the instance is unusable.
 */
namespace Addin.UI
{
	#region Usings

	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Utils.Win32;
    using Logic;
    using Logic.Enums;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;
    using WindowState = Logic.Enums.WindowState;

    #endregion

	internal class ExcelDocumentWindowProperties : IWindowPropertiesWrapper
	{
	    #region Private

	    private ComPtr<Window> window;
	    private ComPtr<CommandBars> commandBars;
	    private ExcelHacks excelHacks;


        /// <summary>
        /// All COM access goes through this getter, so an unset window surfaces as an
        /// ApplicationException rather than a null dereference deep inside a lambda.
        /// </summary>
        private ComPtr<Window> Window
		{
		    get
		    {
		        if (window == null)
		            throw new ApplicationException("Invalid document window properties. Window property isn't set.");
		        return window;
		    }
		    set { window = value; }
		}

		#endregion

		#region Constructor

        public ExcelDocumentWindowProperties(ComPtr<Window> window, ComPtr<CommandBars> commandBars)
		{
			this.Window = window;
		    this.commandBars = commandBars;
		    // The culture helper is built from the window's own application, so SafeCall uses the
		    // UI language of the Excel instance that owns this window.
		    excelHacks = new ExcelHacks(window.Ptr.Application);
		}

		#endregion

		#region IWindowPropertiesWrapper Members

		public WindowViewType ActiveWindowViewType
		{
			get
			{
				// This mapping must stay the inverse of the setter below: page break preview is
				// PrintView and page layout is WebView.
				switch (excelHacks.SafeCall(() => Window.Ptr.View))
				{
					case XlWindowView.xlNormalView:
						return WindowViewType.NormalView;
					case XlWindowView.xlPageBreakPreview:
						return WindowViewType.PrintView;
					case XlWindowView.xlPageLayoutView:
						return WindowViewType.WebView;
					default:
						// Any view value outside the three mapped ones throws rather than falling
						// back to a default.
						throw new ArgumentOutOfRangeException();
				}
			}
			set
			{
				switch (value)
				{
					case WindowViewType.PrintView:
						excelHacks.SafeCall(() => { Window.Ptr.View = XlWindowView.xlPageBreakPreview; });
						break;
					case WindowViewType.WebView:
						excelHacks.SafeCall(() => { Window.Ptr.View = XlWindowView.xlPageLayoutView; });
						break;
					case WindowViewType.NormalView:
						excelHacks.SafeCall(() => { Window.Ptr.View = XlWindowView.xlNormalView; });
						break;
					default:
						throw new ArgumentOutOfRangeException("value");
				}
			}
		}
		
		/// <summary>
		/// Reads the application's window state, so it describes the whole Excel frame rather than
		/// this document window; there is no setter.
		/// </summary>
		public WindowState ActiveWindowState
		{
			get
			{
				switch (excelHacks.SafeCall(() => Window.Ptr.Application.WindowState))
				{
					case XlWindowState.xlNormal: return WindowState.Normal;
					case XlWindowState.xlMaximized: return WindowState.Maximized;
					case XlWindowState.xlMinimized: return WindowState.Minimized;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Each call returns a fresh ExcelSelection whose members return only zero or false, so
		/// callers get no real cell selection.
		/// </summary>
		public ISelectionWrapper GetSelection()
		{
			return new ExcelSelection();
		}

        public int? Zoom
        {
            // The zoom is cast through double and truncated, so 87.5 reads back as 87; the getter
            // never yields null despite the nullable type.
            get { return (int)excelHacks.SafeCall(() => (double)Window.Ptr.Zoom); }
            set { excelHacks.SafeCall(() => { Window.Ptr.Zoom = value; }); }
        }

	    /// <summary>
	    /// Top, left, width and height all apply to the Excel application frame, and reads are
	    /// truncated from double to int.
	    /// </summary>
	    public int ActiveWindowTop
	    {
	        get { return excelHacks.SafeCall(() => (int) Window.Ptr.Application.Top); }
            set { excelHacks.SafeCall(() => { Window.Ptr.Application.Top = value; }); }
	    }

	    public int ActiveWindowLeft
	    {
            get { return excelHacks.SafeCall(() => (int)Window.Ptr.Application.Left); }
            set { excelHacks.SafeCall(() => { Window.Ptr.Application.Left = value; }); }
	    }

	    public int ActiveWindowWidth
	    {
            get { return excelHacks.SafeCall(() => (int)Window.Ptr.Application.Width); }
            set { excelHacks.SafeCall(() => { Window.Ptr.Application.Width = value; }); }
	    }

	    public int ActiveWindowHeight
	    {
            get { return excelHacks.SafeCall(() => (int)Window.Ptr.Application.Height); }
            set { excelHacks.SafeCall(() => { Window.Ptr.Application.Height = value; }); }
	    }

		/// <summary>
		/// The structure's Length must be filled before the call, as the placement API requires;
		/// NormalPosition is the restored rectangle even while the window is minimized or
		/// maximized.
		/// </summary>
		public Rectangle GetWindowRestoreBounds(IWin32Window win32Window)
		{
			WindowPlacement windowPlacement = new WindowPlacement();
			windowPlacement.Length = Marshal.SizeOf(windowPlacement);

			NativeMethods.GetWindowPlacement(win32Window.Handle, out windowPlacement);
			return windowPlacement.NormalPosition;
		}

		/// <summary>
		/// ShowNoActivate shows the window at its most recent size and position without taking
		/// focus.
		/// </summary>
		public void SetWindowRestoreBounds(IWin32Window win32Window, Rectangle rectangle)
		{
			WindowPlacement windowPlacement = new WindowPlacement();
			windowPlacement.Length = Marshal.SizeOf(typeof (WindowPlacement));
			windowPlacement.NormalPosition = rectangle;
			windowPlacement.ShowCmd = ShowWindowCommand.ShowNoActivate;

			NativeMethods.SetWindowPlacement(win32Window.Handle, ref windowPlacement);
		}

		/// <summary>
		/// Maps the add-in's state to the matching show command; any unmapped state falls back to
		/// the non-activating command the two-argument overload uses.
		/// </summary>
		public void SetWindowRestoreBounds(IWin32Window win32Window, Rectangle rectangle, WindowState state)
		{
			WindowPlacement windowPlacement = new WindowPlacement();
			windowPlacement.Length = Marshal.SizeOf(typeof(WindowPlacement));
			windowPlacement.NormalPosition = rectangle;
			switch(state)
			{
				case WindowState.Normal:
					windowPlacement.ShowCmd = ShowWindowCommand.Normal;
					break;
				case WindowState.Minimized:
					windowPlacement.ShowCmd = ShowWindowCommand.Minimized;
					break;
				case WindowState.Maximized:
					windowPlacement.ShowCmd = ShowWindowCommand.Maximized;
					break;
				default:
					windowPlacement.ShowCmd = ShowWindowCommand.ShowNoActivate;
					break;
			}
			NativeMethods.SetWindowPlacement(win32Window.Handle, ref windowPlacement);
		}

	    public void SetSelectedRibbonTabIndex(int value)
	    {
            new Ribbons.RibbonHelper().SetSelectedTabIndex(commandBars.Ptr, value);
	    }

	    /// <summary>
	    /// When the helper reports no selected tab, index 0 is returned instead.
	    /// </summary>
	    public int GetSelectedRibbonTabIndex()
	    {
            return new Ribbons.RibbonHelper().GetSelectedTabIndex(commandBars.Ptr) ?? 0;
	    }

	    #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Uses the fields directly instead of the throwing property; clearing excelHacks makes any
        /// later property call fail with a null reference.
        /// </summary>
        public void Dispose()
        {
            window.Dispose();
            commandBars.Dispose();
            excelHacks = null;
        }

        #endregion
	}
}
