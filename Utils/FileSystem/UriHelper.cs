/*
 * Treats a string as a URI if it contains ":\\" or "://" anywhere.
 */
namespace Utils.FileSystem
{
    public static class UriHelper
    {
        public static bool IsUri(string uripath)
        {
            return uripath.Contains(@":\\") || uripath.Contains(@"://");
        }
    }
}
