using System;
using System.Web;

namespace Addin.Logic
{
    /// <summary>
    /// MIME types for the svn:mime-type property of documents.
    /// </summary>
    public static class MimeTypeHelper
    {
        public static string GetMimeTypeByFileExtension(string extension)
        {
            return MimeMapping.GetMimeMapping(extension);
        }

        public static bool AreMimeTypesEqual(string mimeType1, string mimeType2)
        {
            return string.Equals(mimeType1, mimeType2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Subversion's rule: every type but text/* (and two X bitmap types) is binary, so the
        /// file is never merged line by line.
        /// </summary>
        public static bool IsMimeTypeOfBinary(string mimeType)
        {
            return !mimeType.StartsWith("text/", StringComparison.OrdinalIgnoreCase)
                   && mimeType != "image/x-xbitmap" && mimeType != "image/x-xpixmap";
        }
    }
}
