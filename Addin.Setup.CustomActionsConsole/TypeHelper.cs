using System;

namespace Addin.Setup.CustomActionsConsole
{
    internal class TypeHelper
    {
        public static bool TryParseEnum<T>(string valueToParse, out T returnValue)
        {
            try
            {
                // The true argument makes the match case-insensitive.
                T enumValue = (T)Enum.Parse(typeof(T), valueToParse, true);
                returnValue = enumValue;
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
