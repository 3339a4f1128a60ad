/*
 * Reads an embedded manifest resource as text, from the executing assembly or from a given one,
 * matching the name case-insensitively.
 */
using System.Reflection;
using System.IO;

namespace Addin.UI
{
    static class ResourceHelper
    {
        public static string GetResourceText(string resourceName)
        {
            return GetResourceText(resourceName, Assembly.GetExecutingAssembly());
        }

        public static string GetResourceText(string resourceName, Assembly assembly)
        {
            string[] names = assembly.GetManifestResourceNames();
            for (int i = 0; i < names.Length; ++i)
            {
                // A match whose stream is null is skipped and the search goes on, so another name
                // that differs only in case can still be read.
                if (string.Compare(resourceName, names[i], System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (Stream stream = assembly.GetManifestResourceStream(names[i]))
                    {
                        if (stream == null) continue;
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            // Returns null when no manifest name matches or no matching stream could be opened.
            return null;
        }
    }
}
