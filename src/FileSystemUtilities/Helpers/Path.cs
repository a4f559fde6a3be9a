using System;

namespace FileSystemUtilities
{
    /// <summary>
    /// Path operations of <see cref="System.IO.Path"/>, and the extended-length form (\\?\) that paths longer than MAX_PATH need.
    /// </summary>
    internal static class Path
    {
        private const int MaxPath = 260;
        private const string ExtendedLengthPrefix = @"\\?\";
        private const string ExtendedLengthUncPrefix = @"\\?\UNC\";
        private const string UncPrefix = @"\\";

        public static string GetFileName(string path)
        {
            return System.IO.Path.GetFileName(path);
        }

        public static string GetDirectoryName(string path)
        {
            return System.IO.Path.GetDirectoryName(path);
        }

        public static string Combine(string path1, string path2)
        {
            return System.IO.Path.Combine(path1, path2);
        }

        public static string GetExtension(string path)
        {
            return System.IO.Path.GetExtension(path);
        }

        /// <summary>
        /// Determines if the path and its terminator no longer fit in MAX_PATH (260) chars.
        /// </summary>
        public static bool IsPathTooLong(string path)
        {
            return path.Length >= MaxPath;
        }

        /// <summary>
        /// Gives the extended-length form of a path: <c>\\?\c:\windows</c>, or <c>\\?\UNC\server\share</c> for an UNC path.
        /// A path already in that form is returned unchanged.
        /// </summary>
        public static string ExtendPath(string path)
        {
            if (path.StartsWith(ExtendedLengthPrefix, StringComparison.Ordinal))
                return path;

            if (path.StartsWith(UncPrefix, StringComparison.Ordinal))
                return ExtendedLengthUncPrefix + path.Substring(UncPrefix.Length);

            return ExtendedLengthPrefix + path;
        }

        /// <summary>
        /// Gives the extended-length form of a path, see <see cref="ExtendPath"/>.
        /// </summary>
        public static string ConvertLongPathToUncPath(string path)
        {
            return ExtendPath(path);
        }
    }
}
