/*
 * About dialog contract, with button events and display over a parent window, plus a delegate that
 * creates one.
 */
using System;
using System.Windows.Forms;

namespace Addin.Logic.Views
{
	public interface IAboutView : IView
	{
		event EventHandler OkClick;
		event EventHandler GotoWebsiteClick;
		event EventHandler MailtoSupportClick;
		event EventHandler BuyClick;
		event EventHandler RegisterKeyClick;

        void Execute(IWin32Window parent);
	}

    public delegate IAboutView CreateAboutView();
}
