/*
 * Lets callers refresh the whole ribbon, or one control by its id.
 */
namespace Addin.UI
{
    public interface IRibbonUiEx
    {
        void Invalidate();
        void InvalidateControl(string controlId);
    }
}
