using System.Runtime.InteropServices;

namespace FileSystemUtilities
{
    /// <summary>
    /// WIN32_FIND_DATAW: a file or folder found by FindFirstFile, FindNextFile or FindFirstFileEx.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct FindData
    {
        /// <summary>
        /// The field order and sizes must match WIN32_FIND_DATAW exactly. Moving or resizing a
        /// field shifts every field after it.
        /// </summary>
        public FileAttributeFlags.Attributes dwFileAttributes;
        public FileTime ftCreationTime;
        public FileTime ftLastAccessTime;
        public FileTime ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint dwReserved0;
        public uint dwReserved1;

        /// <summary>
        /// 260 characters is MAX_PATH for the name. 14 characters holds the 8.3 alternate name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string cAlternateFileName;
    }

    /// <summary>
    /// FILETIME: 100-nanosecond intervals since January 1, 1601 (UTC), in two halves.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FileTime
    {
        /// <summary>
        /// The low half comes first, as in FILETIME. Readers combine the two as (high &lt;&lt; 32)
        /// + low.
        /// </summary>
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }
}
