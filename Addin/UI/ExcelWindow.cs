/*
 * Wraps one Excel window COM pointer only so it can be released later; SetFocus does nothing.
 */
namespace Addin.UI
{
	#region Usings

    using System;
	using Logic;
    using Microsoft.Office.Interop.Excel;
    using Utils.Win32;

	#endregion

	/// <summary>
	/// IWindowWrapper for Excel window.
	/// </summary>
	public class ExcelWindow : IWindowWrapper
	{
		#region Private fields

        private ComPtr<Window> window;
		#endregion

		#region Constructor

        public ExcelWindow(ComPtr<Window> window)
		{
			this.window = window;
		}

		#endregion

		#region IWindowWrapper Members

		public void SetFocus()
        {}

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            // The null check and cleared field make a second Dispose call do nothing instead of
            // releasing the pointer twice.
            if(window != null)
            {
                window.Dispose();
                window = null;
            }
        }

        #endregion
    }
}
