/*
 * The outcome of a two-button form with cancel. Unknown is the default value.
 */
using System.Windows.Forms;

namespace Addin.UI.Forms
{
    public enum RtfFormBaseResult
    {
        Unknown,
        Button1,
        Button2,
        Cancel,
    }
}
