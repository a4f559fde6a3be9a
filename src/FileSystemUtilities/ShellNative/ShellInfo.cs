using System;
using System.Runtime.InteropServices;

namespace FileSystemUtilities.ShellNative
{
    /// <summary>
    /// shell32's SHGetFileInfo: a file's or folder's icon and type description.
    /// </summary>
    internal static class ShellInfo
    {
        /// <summary>
        /// SHFILEINFOW.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct ShellFileInfo
        {
            /// <summary>
            /// The layout must match SHFILEINFOW: 260 characters for the display name and 80 for
            /// the type name. Callers pass Marshal.SizeOf of this struct as cbFileInfo.
            /// </summary>
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// There is no SetLastError here. Failure is only visible through the output struct.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref ShellFileInfo psfi,
                                                    uint cbFileInfo, uint uFlags);

        /// <summary>
        /// The same with a pointer to a zero-terminated path.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SHGetFileInfo(IntPtr pszPath, uint dwFileAttributes, ref ShellFileInfo psfi,
                                                    uint cbFileInfo, uint uFlags);
    }
}
