using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace FileSystemUtilities
{
    /// <summary>
    /// A class that allows creating, deleting and renaming folders.
    /// </summary>
    public static class Directory
    {
        private const uint FileAttributeDirectory = 16;
        private const int ErrorNoMoreFiles = 18;
        private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        /// <summary>
        /// Determines if the folder path exists, this method is unicode directory aware.
        /// </summary>
        /// <param name="path">A directory path to check existance on. This directory path may specify long names or a normal path name that is limited to MAX_PATH chars.</param>
        public static bool Exists(string path)
        {
            // Short paths are passed unchanged; only paths judged too long get the extended-length
            // form.
            var extendedLengthPathPrefix = path;

            // GetFileAttributes will trim and crop to MAX_PATH (260) chars
            // so extended paths are necessary for path names longer than 260 chars on NTFS volumes
            if (Path.IsPathTooLong(path))
                extendedLengthPathPrefix = Path.ExtendPath(path);

            var attr = FileNativeApi.GetFileAttributes(extendedLengthPathPrefix);

            // GetFileAttributes signals failure with INVALID_FILE_ATTRIBUTES (0xFFFFFFFF). Cast to
            // int that is -1, the same as the cast handle value, so a missing or unreachable path
            // returns false here.
            if ((int)attr == (int)InvalidHandleValue)
                return false;

            // A path that exists but is a file lacks the 16 (directory) bit, so it also reports
            // false.
            return (attr & FileAttributeDirectory) == FileAttributeDirectory;
        }

        /// <summary>
        /// Creates a new folder that can also be any sub-folder that does not exist in the specified path - automatically creating all 
        /// folders in its path that do not exist. this method is unicode directory aware.
        /// </summary>
        /// <param name="directoryPath">A directory path to create. This directory path may specify long names or an UNC path or a normal path name that is limited to MAX_PATH chars.</param>
        public static bool Create(string directoryPath)
        {
            // Null and empty input both raise ArgumentNullException.
            if (string.IsNullOrEmpty(directoryPath))
                throw new ArgumentNullException("directoryPath");

            try
            {
                // This creates every missing parent and succeeds if the folder already exists.
                // Only PathTooLongException is caught; other exceptions reach the caller.
                System.IO.Directory.CreateDirectory(directoryPath);
                return true;
            }
            catch (PathTooLongException)
            {
                // ignore and perform native code call below
            }

            // directory doesn't exist yet? Try native
            if (!Exists(directoryPath))
                return CreatePrivate(directoryPath);

            // Reached only after CreateDirectory threw PathTooLongException and the folder already
            // exists.
            return false;
        }

        /// <summary>
        /// Renames a folder specified by a path. This method is unicode directory aware.
        /// </summary>
        /// <param name="fromPath">Original name (path) of the folder. This directory path may specify long names or a normal path name that is limited to MAX_PATH chars.</param>
        /// <param name="toPath">New name (path) of the folder. This directory path may specify long names or a normal path name that is limited to MAX_PATH chars.</param>
        public static bool Rename(string fromPath, string toPath)
        {
            try
            {
                // Directory.Move throws when source and target differ only in case or are equal.
                // Going through a temporary name avoids that, e.g. "C:\Data" to "C:\data" moves
                // via "C:\Data" plus the current tick count.
                if (string.Compare(fromPath, toPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This fixes the problem when only changing the caps of the new name
                    // or if you're renaming it to the same name which in turn will cause 
                    // an exception to be thrown

                    string nonExistantFileName = fromPath + DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
                    System.IO.Directory.Move(fromPath, nonExistantFileName);
                    System.IO.Directory.Move(nonExistantFileName, toPath);
                }
                else
                {
                    System.IO.Directory.Move(fromPath, toPath);
                }

                return true;
            }
            catch (PathTooLongException)
            {
                // ignore and perform see native code below
            }

            return RenamePrivate(fromPath, toPath);
        }

        #region Delete

        /// <summary>
        /// Deletes the specified folder that can also be a non-empty folder and is unicode directory aware.
        /// </summary>
        /// <param name="path">A directory path to delete. This directory path may specify long names or a normal path name that is limited to MAX_PATH chars.</param>
        /// <param name="recursive">Determines if the specified directory should be a recursive delete meaning that all non-empty sub-folders are deleted.</param>
        public static bool Delete(string path, bool recursive)
        {
            try
            {
                // A non-empty folder with recursive false makes this throw IOException, which is
                // not caught here.
                System.IO.Directory.Delete(path, recursive);
                return true;
            }
            catch (PathTooLongException)
            {
                // ignore and perform code below
            }

            return DeletePrivate(path, recursive);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates a directory that can also be a sub-folder that does not exist in the specified path - automatically creating all 
        /// folders in its path that do not exist.
        /// </summary>
        /// <param name="directoryPath">Full path to directory to create, for example <c>c:\windows\system32</c></param>
        private static bool CreatePrivate(string directoryPath)
        {
            var extendedLengthPathPrefix = directoryPath;

            // GetFileAttributes will trim and crop to MAX_PATH (260) chars
            // so extended paths are necessary for path names longer than 260 chars on NTFS volumes
            if (Path.IsPathTooLong(directoryPath))
                extendedLengthPathPrefix = Path.ExtendPath(directoryPath);

            if (NativeKernelMethods.CreateDirectory(extendedLengthPathPrefix, IntPtr.Zero))
                return true;

            // The error is read directly after the failed call so no later native call can
            // overwrite it.
            int errorCode = Marshal.GetLastWin32Error();
            throw new Win32Exception(errorCode, GetCreateErrorMessage(extendedLengthPathPrefix, errorCode));
        }

        /// <summary>
        /// Renames a folder specified by a path. This method is unicode directory aware.
        /// </summary>
        /// <param name="fromPath">Original name (path) of the folder in unicode. This path may be short and/or an unicode path.</param>
        /// <param name="toPath">New name (path) of the folder in unicode. This path may be short and/or an unicode path.</param>
        private static bool RenamePrivate(string fromPath, string toPath)
        {
            string extendedLengthSourcePath = fromPath;
            string extendedLengthTargetPath = toPath;

            // GetFileAttributes will trim and crop to MAX_PATH (260) chars
            // so extended paths are necessary for path names longer than 260 chars on NTFS volumes
            if (Path.IsPathTooLong(fromPath))
                extendedLengthSourcePath = Path.ExtendPath(fromPath);

            if (Path.IsPathTooLong(toPath))
                extendedLengthTargetPath = Path.ExtendPath(toPath);

            // This is the library's own File.Move, which reports failure as false. That lets the
            // last Win32 error be read right after.
            if (File.Move(extendedLengthSourcePath, extendedLengthTargetPath))
                return true;

            int errorCode = Marshal.GetLastWin32Error();
            throw new Win32Exception(errorCode, GetRenameErrorMessage(extendedLengthSourcePath, extendedLengthTargetPath, errorCode));
        }

        /// <summary>
        /// Deletes the specified folder that can also be a non-empty folder and is unicode directory aware.
        /// </summary>
        /// <param name="path">A directory path to delete, this path may be unicode (and may or may not contain long names).</param>
        /// <param name="recursive">Determines if the specified directory should be a recursive delete meaning that all non-empty sub-folders are deleted.</param>
        private static bool DeletePrivate(string path, bool recursive)
        {
            var extendedLengthPath = path;

            // GetFileAttributes will trim and crop to MAX_PATH (260) chars
            // so extended paths are necessary for path names longer than 260 chars on NTFS volumes
            if (Path.IsPathTooLong(path))
                extendedLengthPath = Path.ExtendPath(path);

            if (!Exists(extendedLengthPath))
                return false;

            // is recursive then delete all sub-files and 
            // sub-directories first
            if (recursive)
            {
                var dir = new DirectoryInfo();

                // Only the top level is listed. Deeper levels are handled by the recursive Delete
                // below, and RemoveDirectory needs the folder empty by then.
                foreach (IFileSystemItem info in dir.GetFiles(extendedLengthPath, "*.*", SearchOption.TopDirectoryOnly, ListingType.Short))
                {
                    File.Delete(info.FullPath);
                }

                foreach (IFileSystemItem directoryInfo in dir.GetDirectories(extendedLengthPath, "*.*", ListingType.Short))
                {
                    // This goes back through the public Delete, so each subfolder first tries the
                    // managed API and only falls back to native code on PathTooLongException.
                    Delete(directoryInfo.FullPath, true);
                }
            }

            if (NativeKernelMethods.RemoveDirectory(extendedLengthPath))
            {
                return true;
            }
            else
            {
                int lastError = Marshal.GetLastWin32Error();
                // Error 18 means no more files. It makes the call return false instead of
                // throwing; every other error code throws.
                if (lastError != ErrorNoMoreFiles)
                    throw new Win32Exception(lastError, GetRecursiveDeleteMessage(extendedLengthPath, lastError));

                return false;
            }
        }

        /// <summary>
        /// Whitespace is trimmed before dots, so a trailing dot followed by a space is still
        /// removed. For example, "Access is denied. " becomes "'Access is denied'", and null or
        /// empty gives "''".
        /// </summary>
        private static string NormalizeTrimTillDot(string message)
        {
            if (string.IsNullOrEmpty(message))
                return "''";

            message = message.Trim();
            message = message.TrimEnd('.');

            return string.Format("'{0}'", message);
        }

        private static string GetCreateErrorMessage(string path, int errorCode)
        {
            CultureInfo current = CultureInfo.CurrentCulture;
            // The format arguments are {0} error code, {1} path and {2} quoted system message. The
            // localized template must use that order.
            return string.Format(current, Labels.ErrorMessages.CreateDirectoryError(), errorCode, path, NormalizeTrimTillDot(new Win32Exception(errorCode).Message));
        }

        private static string GetRenameErrorMessage(string fromPath, string toPath, int errorCode)
        {
            CultureInfo current = CultureInfo.CurrentCulture;
            // Arguments are {0} error code, {1} source, {2} target and {3} quoted system message.
            return string.Format(current, Labels.ErrorMessages.RenameDirectoryError(), errorCode, fromPath, toPath, NormalizeTrimTillDot(new Win32Exception(errorCode).Message));
        }

        private static string GetRecursiveDeleteMessage(string fromPath, int errorCode)
        {
            CultureInfo current = CultureInfo.CurrentCulture;
            return string.Format(current, Labels.ErrorMessages.DeleteDirectoryError(), errorCode, fromPath, NormalizeTrimTillDot(new Win32Exception(errorCode).Message));
        }

        #endregion
    }
}
