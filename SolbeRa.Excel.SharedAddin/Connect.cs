/*
 * Exposes an Excel add-in to COM under a fixed GUID and ProgId, giving the shared base an Excel
 * application wrapper and a window getter built on that wrapper.
 */
namespace SolbeRa.Excel.SharedAddin
{
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Excel;

    [GuidAttribute("2A1F2A18-2BDF-11E0-9558-3823E0D72085"), ProgId("SolbeRa.Excel.SharedAddin")]
    public class Connect : Addin.UI.PrirovanSharedAddinBase
    {
        protected override Addin.Logic.IApplicationWrapper GetApplication()
        {
            return Addin.UI.ExcelApplication.Create((Microsoft.Office.Interop.Excel._Application)Application);
        }

        protected override Addin.Logic.Win32CachingWindowGetter GetWin32ApplicationHelper()
        {
            // The delegate calls GetApplication each time the getter invokes it, and the explicit
            // cast throws if the wrapper does not implement IWin32Application.
            return new Addin.Logic.Win32CachingWindowGetter(() => (global::Utils.Win32.IWin32Application)GetApplication());
        }

        private global::Utils.Win32.IWin32Application Win32Application
        {
            get { return (global::Utils.Win32.IWin32Application)GetApplication(); }
        }

    }
}
