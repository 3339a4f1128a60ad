/*
 * Wraps Word interop Selection and Window COM objects behind the add-in's own selection and window
 * interfaces. WordSelection passes start and end positions, one information query and page
 * navigation straight to Word, and WordWindow passes focus requests. Each wrapper owns its ComPtr
 * and releases it in Dispose. Every member except IsNull and Dispose needs a wrapper that has not
 * yet been disposed.
 */
using System;
using Addin.Logic;
using Microsoft.Office.Interop.Word;
using Utils;
using Utils.Win32;

namespace Addin.UI
{
    internal class WordSelection : ISelectionWrapper, IDisposable
    {
        /// <summary>
        /// The wrapper takes over the ComPtr, so disposing the wrapper also disposes the pointer
        /// given here.
        /// </summary>
        public WordSelection(ComPtr<Selection> selection)
        {
            this.selection = selection;
        }
        
        #region ISelectionWrapper Members

        public int StartIndex
        {
            get
            {
                return selection.Ptr.Start;
            }
            set
            {
                selection.Ptr.Start = value;
            }
        }

        public int EndIndex
        {
            get
            {
                return selection.Ptr.End;
            }
            set
            {
                selection.Ptr.End = value;
            }
        }

        /// <summary>
        /// Maps the add-in's enum onto WdInformation, and only the adjusted page number of the
        /// active end is mapped.
        /// </summary>
        public object GetInformation(Logic.Enums.DocumentInformationType type)
        {
            WdInformation infoType;
            switch (type)
            {
                case Logic.Enums.DocumentInformationType.ActiveEndAdjustedPageNumber:
                    {
                        infoType = Microsoft.Office.Interop.Word.WdInformation.wdActiveEndAdjustedPageNumber;
                    }
                    break;
                default:
                    // Any other requested type fails here before Word is queried.
                    throw new NotSupportedException("Type " + type + " is not supported yet");
            }

            // Word's result is handed back untyped, as the object it returns.
            return selection.Ptr.get_Information(infoType);
        }

        public void GoToPage(int number)
        {
            // Interop passes GoTo arguments by ref, so each value is boxed into a local first. The
            // page number goes in the fourth slot and the two middle slots are Type.Missing.
            Object unit = WdGoToItem.wdGoToPage;
            Object missing = Type.Missing;
            Object nextPage = number;
            selection.Ptr.GoTo(ref unit, ref missing, ref missing, ref nextPage);
        }

        #endregion

        private ComPtr<Selection> selection;

        #region ISelectionWrapper Members

        public bool IsNull
        {
            get
            {
                // This checks only the wrapper's own pointer, so it is true after Dispose or when
                // the wrapper was built with null.
                return selection == null;
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Setting the field to null after disposing makes any later Dispose call do nothing.
            if (selection != null)
            {
                selection.Dispose();
                selection = null;
            }
        }

        #endregion
    }

    public class WordWindow : IWindowWrapper, IDisposable
    {
        private ComPtr<Window> window;
        public WordWindow(ComPtr<Window> window)
        {
            this.window = window;
        }
        #region IWindowWrapper Members

        public void SetFocus()
        {
            window.Ptr.SetFocus();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (window != null)
            {
                window.Dispose();
                window = null;
            }
        }

        #endregion
    }
}
