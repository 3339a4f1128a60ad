/*
 * Supplies the show-log view; its task pane factory is set from outside.
 */
using Addin.Logic.Views;

namespace Addin.Logic 
{
	public interface IShowLogController
	{
		IShowLogView GetView();
		ITaskPaneFactory Factory { set; }
	}
}
