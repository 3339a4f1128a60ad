/*
 * Looks up the Subversion info for the document path given at construction and copies its URI to
 * the clipboard. When the URI is null or empty, it throws EmptySvnFileUriException and copies
 * nothing.
 */
#region

using System;

using Core;

#endregion

namespace Addin.Logic
{
    public class CopyLinkAutoDriver
    {
        private readonly ISvnInformationHelper sih;
        private readonly IClipboardProvider clipboardProvider;
        private string docPath;

        public CopyLinkAutoDriver(string docPath, ISvnInformationHelper sih, IClipboardProvider clipboardProvider)
        {
            this.docPath = docPath;
            this.sih = sih;
            this.clipboardProvider = clipboardProvider;
        }

        public virtual void CopyLinkToClipboard()
        {
            var info = sih.SvnGetInfo(docPath);

            if (String.IsNullOrEmpty(info.Uri))
            {
                throw new EmptySvnFileUriException();
            }

            clipboardProvider.SetText(info.Uri);
        }
    }
}
