/*
 * View modes a document window can be shown in.
 */
namespace Addin.Logic.Enums
{
    public enum WindowViewType
    {
        MasterView,
        NormalView,
        OutlineView,
        PrintPreview,
        PrintView,
        ReadingView,
        WebView
    }
}
