/*
 * Task pane visibility, plus stopping the active show-log view.
 */
namespace Addin.Logic
{
    public interface IPrirovanTaskpaneData
    {
        void StopActiveShowLogView();

        bool TaskPaneVisible { get; set; }
    }
}
