/*
 * Hooks Word into the shared add-in base by wrapping its host application object and giving a
 * window getter that reads that wrapper lazily.
 */
using System;

using Addin.Logic;
using Microsoft.Office.Interop.Word;
using Addin.UI;
using System.Runtime.InteropServices;
using Utils.Win32;

namespace SolbeRa.Word.SharedAddin
{
    [ProgId("SolbeRa.Word.SharedAddin")]
    [Guid("4E7FD0F9-84E2-401F-B0C6-EDBB29C28A17")]
    public class Connect : PrirovanSharedAddinBase
    {
        protected override IApplicationWrapper GetApplication()
        {
            // The base Application is cast to Word's _Application interface, so a host that is not
            // Word makes this cast fail.
            return WordApplication.Create((_Application) base.Application);
        }

        protected override Win32CachingWindowGetter GetWin32ApplicationHelper()
        {

            // The lambda runs GetApplication anew each time it is invoked, then casts that wrapper
            // to IWin32Application.
            return new Win32CachingWindowGetter(() => (IWin32Application)GetApplication());
        }
    }
}
