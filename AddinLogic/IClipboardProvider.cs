/*
 * Abstraction for writing text to the clipboard; SystemClipboard implements it.
 */
namespace Addin.Logic
{
    public interface IClipboardProvider
    {
        void SetText(string text);
    }
}
