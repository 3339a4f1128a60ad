/*
 * Reads and writes the active window's view type, position, size and zoom. It also gives the
 * window's selection, restore bounds and selected ribbon tab index, which WindowState.Create and
 * DocumentState.Create read to capture a window.
 */
using System;
using System.Drawing;
using Addin.Logic.Enums;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IWindowPropertiesWrapper : IDisposable
    {
        WindowViewType ActiveWindowViewType { get; set; }
        /// <summary>
        /// Enums.WindowState is named in full because Addin.Logic also has a WindowState class.
        /// </summary>
        Enums.WindowState ActiveWindowState { get; }
        ISelectionWrapper GetSelection();
        int ActiveWindowTop { get; set; }
        int ActiveWindowLeft { get; set; }
        int ActiveWindowWidth { get; set; }
        int ActiveWindowHeight { get; set; }
        /// <summary>
        /// A null zoom means there is no value; DocumentState.Create then leaves Zoom at 0.
        /// </summary>
        int? Zoom { get; set; }

        Rectangle GetWindowRestoreBounds(System.Windows.Forms.IWin32Window win32Window);
        void SetWindowRestoreBounds(System.Windows.Forms.IWin32Window win32Window, Rectangle rectangle);

        /// <summary>
        /// Overload that also takes the window state to apply along with the bounds.
        /// </summary>
        void SetWindowRestoreBounds(System.Windows.Forms.IWin32Window win32Window, Rectangle rectangle, 
                                    Addin.Logic.Enums.WindowState state);
        void SetSelectedRibbonTabIndex(int value);
        int GetSelectedRibbonTabIndex();
    }

}
