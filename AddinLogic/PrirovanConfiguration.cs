using System;
using System.Collections.Generic;
using System.Linq;

namespace Addin.Logic
{
    /// <summary>
    /// The document formats kept under version control: binary Word and Excel formats, with the
    /// leading dot that Path.GetExtension gives, in any letter case.
    /// </summary>
    public static class PrirovanConfiguration
    {
        public static readonly ICollection<string> SupportedFormats = new HashSet<string>(
            new[] { ".doc", ".docx", ".docm", ".xls", ".xlsx", ".xlsm", ".xlsb" }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// OpenFileDialog filter of the supported Excel formats, e.g. for merging workbooks.
        /// </summary>
        public static string SupportedExcelFormatsForDialog
        {
            get
            {
                string patterns = "*" + string.Join(";*", SupportedFormats.Where(f => f.StartsWith(".xl")).ToArray());
                return string.Format("Excel Workbooks ({0})|{0}", patterns);
            }
        }
    }
}
