/*
 * Runs Excel COM calls with the thread's culture temporarily switched to the culture of Excel's UI
 * language, and checks whether a workbook holds any content. Both SafeCall overloads save the
 * current culture, swap in the stored one, run the delegate and restore the saved culture in a
 * finally block, so it comes back even when the call throws. IsWorkbookEmpty runs its sheet scan
 * through SafeCall.
 */
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using Utils;

namespace Addin.UI
{
    internal class ExcelHacks
    {
        /// <summary>
        /// Built once, from the language ID Excel reports for its UI, when the helper is
        /// constructed.
        /// </summary>
        private readonly CultureInfo correctCultureInfo;

        public ExcelHacks(_Application application)
        {
            correctCultureInfo = new CultureInfo(application.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI));
        }

        public T SafeCall<T>(Utils.Func<T> func)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = correctCultureInfo;
            try
            {
                return func();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        public void SafeCall(Utils.Action action)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = correctCultureInfo;
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        /// <summary>
        /// A workbook with no sheets counts as empty.
        /// </summary>
        public bool IsWorkbookEmpty(Workbook excelBook)
        {
            return SafeCall(() => UnsafeIsWorkbookEmpty(excelBook));
        }

        /// <summary>
        /// Скрипт для проверки, является ли книга пустой.
        /// Книга считается пустой, если каждый лист имеет размер - 1 ячейку и эта ячейка - пустая!
        /// </summary>
        private bool UnsafeIsWorkbookEmpty(Workbook excelBook)
        {
            try
            {
                if (excelBook.Sheets.Count > 0)
                {
                    foreach (_Worksheet sheet in excelBook.Sheets)
                    {
                        Range range = sheet.UsedRange;
                        int columns = range.Columns.Count;
                        int rows = range.Rows.Count;
                        int count = range.Count;
                        // An untouched sheet's used range is a single cell, so any wider or taller
                        // range means the sheet has content.
                        if (columns > 1 || rows > 1 || count > 1)
                            return false;
                        foreach (Range cell in range)
                        {
                            if (cell.Value2 != null)
                            {
                                string value = cell.Value2.ToString();
                                // Whitespace-only values count as empty: "  " trims to length 0.
                                if (value.Trim().Length > 0)
                                    return false;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while scanning makes the workbook count as not empty.
                return false;
            }
            return true;
        }
    }
}
