/*
 * Remembers the owner passed to Show so that, on load, a modeless form set to CenterParent is
 * centered on that owner.
 */
namespace Addin.UI.Forms
{
	using System;
	using System.Windows.Forms;

    public class FormBase : Form
    {
		private IWin32Window owner;
		/// <summary>
		/// This hides Form.Show rather than overriding it, so the owner is remembered only when the
		/// call is made through a FormBase reference.
		/// </summary>
		public new void Show(IWin32Window formOwner)
		{
			this.owner = formOwner;
			base.Show(owner);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (this.StartPosition ==  FormStartPosition.CenterParent && this.owner != null && !this.Modal)
			{
				this.CenterToParent();
			}
			base.OnLoad(e);
		}
    }
}
