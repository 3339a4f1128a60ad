/*
 * Parses enum names case-insensitively without throwing: any failure returns false with the
 * default value, which for InstallMode is Unknown.
 */
using System;

namespace Addin.Setup.CustomActionsConsole
{
    internal class TypeHelper
    {
        public static bool TryParseEnum<T>(string valueToParse, out T returnValue)
        {
            try
            {
                returnValue = (T)Enum.Parse(typeof(T), valueToParse, true);
                return true;
            }
            catch
            {
                returnValue = default(T);
                return false;
            }
        }
    }
}
