using System;
using System.IO;
using System.Text.RegularExpressions;
using Utils.Logging;

namespace Addin.Setup.Utils
{
    public static class DirectoryManager
    {
        ///<summary>
        /// Returns true if string is a valid local path in format "C:" or "C:\" or "C:\valid_dir_name" (examples)
        ///</summary>
        public static bool IsValidLocalDirectoryPath(string path)
        {
            // Accepts a drive letter with an optional single backslash, or one or more
            // backslash-led segments free of the characters that are invalid in a path.
            const string pattern = @"^([a-zA-Z]\:)(\\{1}|((\\{1})([^/:*?<>\""|]*))+)$";
            Regex regex = new Regex(pattern);
            return regex.IsMatch(path);
        }

        public static bool IsValidNetworkPath(string path)
        {
            // Matches anything that starts with two backslashes and has no invalid characters
            // after them; it does not require a share part.
            const string pattern = @"^\\\\([^/:*?<>\""|]+)$";
            Regex regex = new Regex(pattern);
            return regex.IsMatch(path);
        }

        /// <summary>
        /// A repository address may be a UNC path, a local directory, or a URL with a known scheme.
        /// </summary>
        public static bool IsValidSubversionUrl(string url)
        {
            return IsValidNetworkPath(url) || IsValidLocalDirectoryPath(url) || IsValidSubversionProtocol(url);
        }

        ///<summary>
        /// Taken from http://svn.apache.org/viewvc/subversion/trunk/subversion/libsvn_ra/ra_loader.c?r1=143823&r2=143826&pathrev=143826
        /// supports the {svn, http, https, file, svn_ssh}:// protocols specified in the above should be supported.
        ///</summary>
        public static bool IsValidSubversionProtocol(string path)
        {
            // The pattern is anchored, so the whole string must start with a known scheme and "://".
            const string pattern = @"^(svn(\+ssh)?|https?|file):\/\/.+$";
            Regex regex = new Regex(pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            return regex.IsMatch(path);
        }

        ///<summary>
        /// Returns true if directory 'path' exists and is empty 
        ///or if it doesn't exist but its parent exists and is empty
        ///</summary>
        public static bool IsValidToCreateDirectoryPath(string path)
        {
            // Only absolute drive paths and UNC paths are considered; relative paths are rejected.
            if (String.IsNullOrEmpty(path) || !path.Contains(@":\") && !path.Contains(@"\\"))
            {
                return false;
            }

            // Checking if it is an existent valid directory: 
            if (Directory.Exists(path))
            {
                try
                {
                    // An existing directory qualifies only when it has no files or subdirectories
                    // in it.
                    return (Directory.GetFileSystemEntries(path).Length == 0);
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.WriteDebugFormat(LogSource.Utils, "Path '{0}' could not be used to create directory: {1}", path, e);
                    return false;
                }
            }

            // Checking if it is a nonexistent valid directory: 
            //  & its first existent parent directory is empty
            if (path.EndsWith(@"\"))
            {
                path = path.Substring(0, path.Length - 1);
            }
            // in case of trailing slash: "c:\new1\new2\" => "c:\new1\new2"
            string pathBase = path;
            int separatorPos;
            // Walks up toward the root until it finds an ancestor that exists.
            while ((separatorPos = pathBase.LastIndexOf(@"\")) != -1)
            {
                pathBase = pathBase.Substring(0, separatorPos);
                if (Directory.Exists(pathBase))
                {
                    try
                    {
                        // Proves the path can be created by creating it, then removes every level
                        // it added, down to the existing ancestor, so the disk is left unchanged.
                        Directory.CreateDirectory(path);
                        while (path != pathBase)
                        {
                            Directory.Delete(path);
                            path = path.Substring(0, path.LastIndexOf(@"\"));
                        }
                        return true;
                    }
                    catch { return false; }
                }
            }

            // No ancestor exists, for instance an unknown drive.
            return false;
        }
    }
}
