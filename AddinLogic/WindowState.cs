/*
 * Snapshot of a document window: ribbon tab index, view type, window state, position, size and
 * restore bounds. The private constructor means only Create builds one, filling it from an
 * IWindowPropertiesWrapper and the Win32 window.
 */
using System.Drawing;
using System.Windows.Forms;
using Addin.Logic.Enums;

namespace Addin.Logic
{
    public class WindowState
    {
        public int SelectedRibbonTabIndex;
        public int Left;
        public int Top;
        public WindowViewType ViewType;
        /// <summary>
        /// Enums.WindowState names the enum, because this class shares its simple name.
        /// </summary>
        public Enums.WindowState State;
        public int Width;
        public int Height;
        public Rectangle RestoreBounds;

        private WindowState()
        {
        }

        public static WindowState Create(IWin32Window win32Window, IWindowPropertiesWrapper properties)
        {
            var state = new WindowState();

            state.ViewType = properties.ActiveWindowViewType;
            state.State = properties.ActiveWindowState;
            state.Left = properties.ActiveWindowLeft;
            state.Top = properties.ActiveWindowTop;
            state.Width = properties.ActiveWindowWidth;
            state.Height = properties.ActiveWindowHeight;

            // Only the restore bounds need the Win32 window; every other value comes from the
            // properties wrapper alone.
            state.RestoreBounds = properties.GetWindowRestoreBounds(win32Window);

            state.SelectedRibbonTabIndex = properties.GetSelectedRibbonTabIndex();

            return state;
        }
    }
}
