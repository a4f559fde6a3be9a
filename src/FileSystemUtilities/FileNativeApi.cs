/*
 * Declares kernel32 imports for reading attributes, moving, deleting and searching files, plus a
 * wrapper that calls FindFirstFileEx with the standard info level and plain name matching fixed.
 * Every import sets SetLastError, so after a false or invalid result a caller can read the failure
 * code with Marshal.GetLastWin32Error. The handle that FindFirstFileEx returns must be released
 * with FindClose.
 */
using System;
using System.Runtime.InteropServices;

namespace FileSystemUtilities
{
    /// <summary>
    /// kernel32's file calls.
    /// </summary>
    internal static class FileNativeApi
    {
        /// <summary>
        /// Zero selects the standard info level, which fills the whole FindData, and a plain name
        /// match that uses no search filter.
        /// </summary>
        private const int FindExInfoStandard = 0;
        private const int FindExSearchNameMatch = 0;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint GetFileAttributes(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool MoveFile(string lpExistingFileName, string lpNewFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteFile(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FindClose(IntPtr hFindFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindFirstFileEx(string lpFileName, int fInfoLevelId, out FindData lpFindFileData,
                                                     int fSearchOp, IntPtr lpSearchFilter, int dwAdditionalFlags);

        /// <summary>
        /// Finds the file or folder of that name.
        /// </summary>
        internal static IntPtr FindFirstFileEx(string lpFileName, out FindData lpFindFileData)
        {
            // Name matching takes no search filter, so lpSearchFilter is IntPtr.Zero and no
            // additional flags are passed.
            return FindFirstFileEx(lpFileName, FindExInfoStandard, out lpFindFileData, FindExSearchNameMatch, IntPtr.Zero, 0);
        }
    }
}
