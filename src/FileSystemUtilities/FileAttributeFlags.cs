/*
 * Holds the Win32 file attribute bits as a flags enum, so FindData can report a found item's
 * attributes combined by bitwise OR.
 */
using System;

namespace FileSystemUtilities
{
    internal static class FileAttributeFlags
    {
        /// <summary>
        /// Windows' file attributes.
        /// </summary>
        [Flags]
        internal enum Attributes : uint
        {
            ReadOnly = 0x1,
            Hidden = 0x2,
            System = 0x4,
            Directory = 0x10,
            Archive = 0x20,
            Normal = 0x80
        }
    }
}
