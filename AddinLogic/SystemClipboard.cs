/*
 * Writes text through the Windows Forms clipboard, which requires an STA thread.
 */
using System.Windows.Forms;

namespace Addin.Logic
{
    internal class SystemClipboard : IClipboardProvider
    {
        public void SetText(string text)
        {
            Clipboard.SetText(text);
        }
    }
}
