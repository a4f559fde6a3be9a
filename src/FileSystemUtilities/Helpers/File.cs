/*
 * Provides static file operations (rename, existence check, move, delete, last-write time and
 * size) for paths that may exceed the normal length limit. Most public methods first try the
 * managed System.IO call and, on a path-too-long failure, retry through FileNativeApi with a path
 * rewritten by Path.ConvertLongPathToUncPath. Native failures are read with
 * Marshal.GetLastWin32Error and either turned into a neutral result (false, 0 or
 * DateTime.MinValue) or thrown as a Win32Exception carrying a localized message. Find handles
 * opened for size or time lookups are closed in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace FileSystemUtilities
{
    public static class File
    {
        public static bool Rename(string fromPath, string toPath)
        {
            try
            {
                // Only PathTooLongException falls through to the native move; any other exception
                // from the managed move reaches the caller.
                System.IO.File.Move(fromPath, toPath);
                return true;
            }
            catch (PathTooLongException)
            {
            }
            // The native Move never returns false: it returns true or throws a Win32Exception.
            return Move(fromPath, toPath);
        }

        public static bool Exists(string path)
        {
            string uncPath = path;
            // Only paths flagged as too long are rewritten; shorter paths are passed to the native
            // call unchanged.
            if (Path.IsPathTooLong(path))
            {
                uncPath = Path.ConvertLongPathToUncPath(path);
            }
            uint fileAttributes = FileNativeApi.GetFileAttributes(uncPath);
            if (EqualsInvalidFileAttributes(fileAttributes))
            {
                return false;
            }
            // A directory exists but yields false, because only entries without the Directory
            // attribute bit count as files.
            return (fileAttributes & (int) FileAttributes.Directory) == 0;
        }

        public static bool Move(string existingPath, string newPath)
        {
            string existingUncPath = existingPath;
            string newUncPath = newPath;
            if (Path.IsPathTooLong(existingPath))
            {
                existingUncPath = Path.ConvertLongPathToUncPath(existingPath);
            }
            if (Path.IsPathTooLong(newPath))
            {
                newUncPath = Path.ConvertLongPathToUncPath(newPath);
            }
            // Each path is checked and converted separately, so a short source can be moved to a
            // long destination.
            if (FileNativeApi.MoveFile(existingUncPath, newUncPath))
            {
                return true;
            }
            // The error is read right after the failed native call, before any other call can
            // overwrite the thread's last-error value.
            int lastWin32Error = Marshal.GetLastWin32Error();
            throw new Win32Exception(lastWin32Error, GetMoveFileUnhandledErrorDescription(existingUncPath, newUncPath, lastWin32Error));
        }

        public static bool Delete(string path)
        {
            try
            {
                System.IO.File.Delete(path);
                return true;
            }
            catch (PathTooLongException)
            {
            }
            catch (IOException)
            {
            }
            // Both a too-long path and a general IOException fall back to the native delete, which
            // can still throw.
            return DeleteFileForLongPath(path);
        }

        public static DateTime GetModifiedTime(string path)
        {
            try
            {
                return System.IO.Directory.GetLastWriteTime(path);
            }
            catch (PathTooLongException)
            {
            }
            return GetModifiedTimeForLongPath(path);
        }

        public static long GetLength(string path)
        {
            if (!Exists(path))
            {
                // Missing files and directories both report a length of 0, because Exists is false
                // for both.
                return 0L;
            }
            try
            {
                return new FileInfo(path).Length;
            }
            catch (PathTooLongException)
            {
            }
            return GetLengthForLongPath(path);
        }

        private static string GetMoveFileUnhandledErrorDescription(string existingPath, string newPath, int lastError)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            string format = Labels.ErrorMessages.MoveFileError();
            return string.Format(currentCulture, format, lastError, existingPath, newPath, GetFileSystemErrorDescription(new Win32Exception(lastError).Message));
        }

        private static bool DeleteFileForLongPath(string path)
        {
            string uncPath = path;
            if (Path.IsPathTooLong(path))
            {
                uncPath = Path.ConvertLongPathToUncPath(path);
            }
            if (FileNativeApi.DeleteFile(uncPath))
            {
                return true;
            }
            int lastWin32Error = Marshal.GetLastWin32Error();
            switch (lastWin32Error)
            {
                case 2:
                case 0x12:
                case 0x20:
                    // These three error codes are treated as a failed delete without an exception;
                    // every other code is thrown with a descriptive message.
                    return false;
            }
            throw new Win32Exception(lastWin32Error, GetDeleteFileUnhandledErrorDescription(uncPath, lastWin32Error));
        }

        private static DateTime GetModifiedTimeForLongPath(string path)
        {
            string uncPath = path;
            if (Path.IsPathTooLong(uncPath))
            {
                uncPath = Path.ConvertLongPathToUncPath(uncPath);
            }
            FindData findData;
            // Trailing backslashes are trimmed so the search names the entry itself rather than
            // ending in a separator.
            IntPtr findHandle = FileNativeApi.FindFirstFileEx(uncPath.TrimEnd('\\'), out findData);
            if (findHandle == InvalidHandle)
            {
                return DateTime.MinValue;
            }
            // Ownership of the find handle passes here; GetFileTimeForLongPath closes it.
            return GetFileTimeForLongPath(findHandle, findData);
        }    

        private static long GetLengthForLongPath(string path)
        {
            string uncPath = Path.IsPathTooLong(path) ? Path.ConvertLongPathToUncPath(path) : path;
            FindData findData;
            IntPtr findHandle = FileNativeApi.FindFirstFileEx(uncPath.TrimEnd('\\'), out findData);
            if (findHandle == InvalidHandle)
            {
                return 0L;
            }
            try
            {
                if (IsErrorFileNotFoundForLongPath(findHandle))
                {
                    return 0L;
                }
                // The size arrives as two 32-bit halves: high 1 and low 5 give 4294967296 + 5 =
                // 4294967301 bytes.
                return ((long) findData.nFileSizeHigh << 32) + findData.nFileSizeLow;
            }
            finally
            {
                // Runs on every path out of the try, including the early return of 0, so the
                // handle is always released once it is valid.
                FileNativeApi.FindClose(findHandle);
            }
        }

        private static string GetDeleteFileUnhandledErrorDescription(string path, int lastError)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            string format = Labels.ErrorMessages.DeleteFileError();
            return string.Format(currentCulture, format, lastError, path, GetFileSystemErrorDescription(new Win32Exception(lastError).Message));
        }

        private static DateTime GetFileTimeForLongPath(IntPtr handle, FindData findData)
        {
            try
            {
                if (IsErrorFileNotFoundForLongPath(handle))
                {
                    return DateTime.MinValue;
                }
                FileTime ftLastWriteTime = findData.ftLastWriteTime;
                // The two halves form a Windows FILETIME count, and DateTime.FromFileTime converts
                // it to local time.
                return DateTime.FromFileTime(((long) ftLastWriteTime.dwHighDateTime << 32) + ftLastWriteTime.dwLowDateTime);
            }
            finally
            {
                FileNativeApi.FindClose(handle);
            }
        }

        private static bool IsErrorFileNotFoundForLongPath(IntPtr handle)
        {
            return (handle.ToInt64() == 2);
        }

        private static string GetFileSystemErrorDescription(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return ResourceLookup.StringTable.ReadInternedString(38);
            }
            // Whitespace and trailing periods are removed before the text goes into the format
            // string, so "Access is denied." becomes "Access is denied".
            string trimmed = message.Trim();
            trimmed = trimmed.TrimEnd('.');
            return string.Format(ResourceLookup.StringTable.ReadInternedString(41), trimmed);
        }

        private static bool EqualsInvalidFileAttributes(uint value)
        {
            // GetFileAttributes signals failure with all bits set, so uint.MaxValue means the path
            // could not be read.
            return value == uint.MaxValue;
        }

        /// <summary>
        /// FindFirstFileEx returns this -1 handle when the search fails.
        /// </summary>
        private static readonly IntPtr InvalidHandle = new IntPtr(-1);
    }
}
