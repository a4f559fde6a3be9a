using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace FileSystemUtilities
{
    public static class File
    {
        static File()
        {
            InvalidHandle = new IntPtr(-1);
        }

        public static bool Rename(string fromPath, string toPath)
        {
            try
            {
                System.IO.File.Move(fromPath, toPath);
                return true;
            }
            catch (PathTooLongException)
            {
            }
            return Move(fromPath, toPath);
        }

        public static bool Exists(string path)
        {
            string str = path;
            if (Path.IsPathTooLong(path))
            {
                str = Path.ConvertLongPathToUncPath(path);
            }
            uint fileAttributes = FileNativeApi.GetFileAttributes(str);
            if (EqualsInvalidFileAttributes(fileAttributes))
            {
                return false;
            }
            return (fileAttributes & (int) FileAttributes.Directory) == 0;
        }

        public static bool Move(string existingPath, string newPath)
        {
            string str = existingPath;
            string str2 = newPath;
            if (Path.IsPathTooLong(existingPath))
            {
                str = Path.ConvertLongPathToUncPath(existingPath);
            }
            if (Path.IsPathTooLong(newPath))
            {
                str2 = Path.ConvertLongPathToUncPath(newPath);
            }
            if (FileNativeApi.MoveFile(str, str2))
            {
                return true;
            }
            int lastWin32Error = Marshal.GetLastWin32Error();
            throw new Win32Exception(lastWin32Error, GetMoveFileUnhandledErrorDescription(str, str2, lastWin32Error));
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
                return 0L;
            }
            try
            {
                FileInfo info = new FileInfo(path);
                long length = info.Length;
                return length;
            }
            catch (PathTooLongException)
            {
            }
            return GetLengthForLongPath(path);
        }

        private static string GetMoveFileUnhandledErrorDescription(string str, string str3, int lastError)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            string format = Labels.ErrorMessages.MoveFileError();
            object[] args = new object[4];
            args[0] = lastError;
            args[1] = str;
            args[2] = str3;
            args[3] = GetFileSystemErrorDescription(new Win32Exception(lastError).Message);
            return string.Format(currentCulture, format, args);
        }

        private static bool DeleteFileForLongPath(string path)
        {
            string str = path;
            if (Path.IsPathTooLong(path))
            {
                str = Path.ConvertLongPathToUncPath(path);
            }
            if (FileNativeApi.DeleteFile(str))
            {
                return true;
            }
            int lastWin32Error = Marshal.GetLastWin32Error();
            switch (lastWin32Error)
            {
                case 2:
                case 0x12:
                case 0x20:
                    return false;
            }
            throw new Win32Exception(lastWin32Error, GetDeleteFileUnhandledErrorDescription(str, lastWin32Error));
        }

        private static DateTime GetModifiedTimeForLongPath(string path)
        {
            string str = path;
            if (Path.IsPathTooLong(str))
            {
                str = Path.ConvertLongPathToUncPath(str);
            }
            char[] source = new char[1];
            source[0] = '\\';
            FindData e;
            IntPtr ptr = FileNativeApi.FindFirstFileEx(str.TrimEnd(source), out e);
            if (ptr == InvalidHandle)
            {
                return DateTime.MinValue;
            }
            return GetFileTimeForLongPath(ptr, e);
        }    

        private static long GetLengthForLongPath(string path)
        {
            string str = Path.IsPathTooLong(path) ? Path.ConvertLongPathToUncPath(path) : path;
            char[] source = new char[1];
            source[0] = '\\';
            FindData m;
            IntPtr ptr = FileNativeApi.FindFirstFileEx(str.TrimEnd(source), out m);
            if (ptr == InvalidHandle)
            {
                return 0L;
            }
            try
            {
                if (IsErrorFileNotFoundForLongPath(ptr))
                {
                    return 0L;
                }
                uint num2 = (uint) m.nFileSizeLow;
                long num = (((long) ((uint) m.nFileSizeHigh)) << 0x20) + num2;
                return num;
            }
            finally
            {
                FileNativeApi.FindClose(ptr);
            }
        }

        private static string GetDeleteFileUnhandledErrorDescription(string str, int lastError)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            string format = Labels.ErrorMessages.DeleteFileError();
            object[] args = new object[3];
            args[0] = lastError;
            args[1] = str;
            args[2] = GetFileSystemErrorDescription(new Win32Exception(lastError).Message);
            return string.Format(currentCulture, format, args);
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
                return DateTime.FromFileTime((((long) ftLastWriteTime.dwHighDateTime) << 0x20) + ftLastWriteTime.dwLowDateTime);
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

        private static string GetFileSystemErrorDescription(string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return ResourceLookup.StringTable.ReadInternedString(38);
            }
            string str = result.Trim();
            char[] source = new char[1];
            source[0] = '.';
            str = str.TrimEnd(source);
            return string.Format(ResourceLookup.StringTable.ReadInternedString(41), str);
        }

        private static bool EqualsInvalidFileAttributes(uint value)
        {
            return ((value & uint.MaxValue) == uint.MaxValue);
        }

        private static readonly IntPtr InvalidHandle;
    }
}
