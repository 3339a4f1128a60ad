/*
 * Registration dialog contract, with OK, cancel and buy events, plus a delegate that creates one.
 */
using System;
using System.Windows.Forms;

namespace Addin.Logic.Views 
{
	public interface IRegisterView : IView
	{
		event EventHandler CancelClick;
		event EventHandler BuyClick;
	    event EventHandler OkClick;

		void Execute(IWin32Window parent);
	}

    public delegate IRegisterView CreateRegisterView();
}
