/*
 * Normal, minimized or maximized state of a window.
 */
namespace Addin.Logic.Enums
{
	public enum WindowState
	{
		Normal,
		Minimized,
		Maximized
	}
}
