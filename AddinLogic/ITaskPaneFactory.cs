/*
 * Creates a task pane from a control ProgID, a title and a visibility flag.
 */
namespace Addin.Logic
{
    public interface ITaskPaneFactory
    {
		object CreateTaskPane(string controlProgId, string paneTitle, bool visible);
    }
}
