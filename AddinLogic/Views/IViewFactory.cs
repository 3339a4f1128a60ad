/*
 * Creates wait, about and register views, and shows messages and questions over an owner window.
 * ShowQuestion returns the DialogResult that was chosen.
 */
using System.Windows.Forms;

namespace Addin.Logic.Views
{
    public interface IViewFactory
    {
		IWaitView CreateWaitView();
        IAboutView CreateAboutView();
        IRegisterView CreateRegisterView();
    	bool ShowMessage(IWin32Window owner, string message, Addin.UI.UserMessageLevel level);
        DialogResult ShowQuestion(IWin32Window owner, string message, MessageBoxButtons buttons);
    }
}
