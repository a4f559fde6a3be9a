/*
 * Declares kernel32 imports for walking a folder and for creating and removing folders. A walk
 * starts with FindFirstFile, calls FindNextFile until it returns false, and then passes the handle
 * to FindClose. Each import sets SetLastError, so the failure code is kept until it is read.
 */
using System;
using System.Runtime.InteropServices;

namespace FileSystemUtilities
{
    /// <summary>
    /// kernel32's folder calls.
    /// </summary>
    internal static class NativeKernelMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr FindFirstFile(string lpFileName, out FindData lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FindNextFile(IntPtr hFindFile, out FindData lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FindClose(IntPtr hFindFile);

        /// <summary>
        /// Passing IntPtr.Zero as lpSecurityAttributes gives the new folder the default security
        /// descriptor.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CreateDirectory(string lpPathName, IntPtr lpSecurityAttributes);

        /// <summary>
        /// RemoveDirectory fails on a folder that still has entries.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool RemoveDirectory(string lpPathName);
    }
}
