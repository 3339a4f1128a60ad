using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Utils.Logging;

namespace Utils.FileSystem
{
    public static class FileSystemHelper
    {
        public static bool IsDirectoryEmpty(string path)
        {
            // Throws rather than returning false for a missing directory, so callers must check
            // that it exists first.
            if (!Directory.Exists(path))
            {
                throw new ArgumentException("Directory should exist.");
            }
            var files = Directory.GetFileSystemEntries(path);
            return files.Length == 0;
        }

        public static void CopyFile1OnTopOfFile2(string file1, string file2)
        {
            // file2 must already exist, because its attributes are read before the copy. Setting
            // them to Normal lets a read-only or hidden target be overwritten.
            FileAttributes oldAttributes = File.GetAttributes(file2);
            File.SetAttributes(file2, FileAttributes.Normal);
            try
            {
                File.Copy(file1, file2, true);
            }
            finally
            {
                // x & (x ^ Hidden) clears only the Hidden bit, so ReadOnly|Hidden becomes
                // ReadOnly. file2 gets its earlier attributes back, minus Hidden.
                oldAttributes &= oldAttributes ^ FileAttributes.Hidden;
                File.SetAttributes(file2, oldAttributes);
            }
        }

        public static void SetFileHidden(string fileName)
        {
            FileAttributes oldAttributes = File.GetAttributes(fileName);
            File.SetAttributes(fileName, oldAttributes | FileAttributes.Hidden);
        }

        public static string GetParentDir(string fullName)
        {
            string normFullName = NormalizePath(fullName);
            return Path.GetDirectoryName(normFullName);
        }

        /// <summary>
        /// Returns a local path for assemblies loaded from a file URI; otherwise the assembly's
        /// display name is returned, not a path.
        /// </summary>
        public static string GetAssemblyFullName(Assembly assembly)
        {
            string assemblyLocation = assembly.EscapedCodeBase;
            // EscapedCodeBase is a URI; only one using the file scheme is converted to a local
            // path.
            if (IsFileProtocolFormat(assemblyLocation))
            {
                return ConvertFileProtocolToFullPath(assemblyLocation);
            }
            return assembly.FullName;
        }

        public static bool IsFileProtocolFormat(string uri)
        {
            return uri.StartsWith("file://", StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsLocalPath(string fileProtocolUri)
        {
            string uriWithoutLocalhost = new Regex("^file://localhost($|/+)",
                                                   RegexOptions.IgnoreCase).Replace(fileProtocolUri, "file:///");
            return new Regex("^file:///.*").IsMatch(uriWithoutLocalhost);
        }

        public static string NormalizePath(string path)
        {
            if (IsFileProtocolFormat(path))
            {
                return ConvertFileProtocolToFullPath(path);
            }
            return path;
        }

        public static bool IsPathRooted(string path)
        {
            if (path != null)
            {
                int len = path.Length;
                // A path is rooted if it starts with either separator or has the volume separator
                // at index 1. So "\dir", "/dir" and "C:x" are rooted; null and "" are not.
                if ((len >= 1 && (path[0] == Path.DirectorySeparatorChar || path[0] == Path.AltDirectorySeparatorChar)) || (len >= 2 && path[1] == Path.VolumeSeparatorChar))
                    return true;
            }
            return false;
        }

        public static bool CheckDirectoryNameForInvalidChars(string directoryName)
        {
            char[] separators = new char[]{ Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar};
            // "C:\a\b" splits into "C:", "a" and "b". For a rooted path the first token is checked
            // against the looser path-character set so its colon passes; every later token is
            // checked against the file-name set.
            string[] dirTokens = directoryName.Split(separators);
            int i = 0;
            if (IsPathRooted(directoryName))
            {
                if (!CheckNameForInvalidChars(dirTokens[0], Path.GetInvalidPathChars()))
                    return false;
                i = 1;
            }
            for (int j = i; j < dirTokens.Length; j++)
            {
                string dirName = dirTokens[j];
                if (!CheckNameForInvalidChars(dirName, Path.GetInvalidFileNameChars()))
                    return false;
            }
            return true;
        }

        public static bool CheckFileNameForInvalidChars(string fileName)
        {
            return CheckNameForInvalidChars(fileName, Path.GetInvalidFileNameChars());
        }

        public static bool CheckFullPathForInvalidChars(string fullPath)
        {
            string dir = fullPath;
            string file = string.Empty;

            // The later of the two separator kinds splits the directory from the file name. With
            // no separator, the whole string is treated as the directory and the file name stays
            // empty.
            int index = fullPath.LastIndexOf(Path.DirectorySeparatorChar);
            index = Math.Max(fullPath.LastIndexOf(Path.AltDirectorySeparatorChar), index);
            if (index >= 0)
            {
                dir = fullPath.Substring(0, index);
                // A trailing separator leaves the file name empty, which passes the check below.
                if ((index >= 0) && ((index + 1) < fullPath.Length))
                    file = fullPath.Substring(index + 1);
            }
            if (!CheckFileNameForInvalidChars(file))
                return false;
            if (!CheckDirectoryNameForInvalidChars(dir))
                return false;
            return true;
        }

        public static bool CheckNameForInvalidChars(string name, char[] invalidChars)
        {
            // An empty name, or no characters to test against, counts as valid.
            if (string.IsNullOrEmpty(name) || ((invalidChars == null) || (invalidChars.Length == 0)))
            {
                return true;
            }
            return (name.IndexOfAny(invalidChars) == -1);
        }

        public static string ConvertFileProtocolToFullPath(string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (!IsFileProtocolFormat(source))
            {
                throw new InvalidOperationException(String.Format("'{0}' isn't valid uri.", source));
            }

            source = new Regex("^file://localhost($|/+)", RegexOptions.IgnoreCase).Replace(source, "file:///");
            var dest = new Uri(source);
            if (!dest.IsAbsoluteUri)
            {
                throw new InvalidOperationException(String.Format("'{0}' isn't absolute uri.", dest));
            }

            // A URI with nothing after the root yields the local path "/", which is rejected.
            if (dest.LocalPath == "/")
            {
                throw new InvalidOperationException(String.Format("'{0}' is incomplete path.", source));
            }

            if (!CheckFullPathForInvalidChars(dest.LocalPath))
            {
                throw new InvalidOperationException(String.Format("Local path contains invalid chars: {0}",
                                                                  dest.LocalPath));
            }

            return dest.LocalPath;
        }

        public static string ConvertFullPathToFileProtocol(string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            Uri uri = new Uri(source);
            return uri.AbsoluteUri;
        }

        public static bool TryRemoveFile(string fileName)
        {
            if (fileName == null || !File.Exists(fileName))
            {
                return false;
            }
            try
            {
                // Resetting the attributes first lets read-only files be deleted. Any failure is
                // logged at Info level and reported as false.
                File.SetAttributes(fileName, FileAttributes.Normal);
                File.Delete(fileName);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteInfo(LogSource.Utils, e.ToString());
                return false;
            }
        }

        public static bool IsReadOnly(string fullName)
        {
            if (fullName == null)
            {
                throw new ArgumentNullException();
            }
            if (!File.Exists(fullName))
            {
                throw new ArgumentException("File not found", "fullName");
            }
            FileAttributes attributes = File.GetAttributes(fullName);
            // Only the ReadOnly flag is tested; other attributes do not affect the result.
            bool result = (0 != (attributes & FileAttributes.ReadOnly));
            return result;
        }
    }
}
