using System;
using System.Drawing;
using System.Runtime.InteropServices;
using FileSystemUtilities.ShellNative;

namespace FileSystemUtilities.ShellInterop
{
    /// <summary>
    /// Asks the shell for the icons of files and folders.
    /// </summary>
    internal static class IconNative
    {
        private const uint FileAttributeDirectory = 0x10;
        private const uint FileAttributeNormal = 0x80;
        private const uint ShgfiIcon = 0x100;
        /// <summary>
        /// SHGFI_LARGEICON is 0, so large is the default, and the small icon needs bit 0x1 set.
        /// </summary>
        private const uint ShgfiLargeIcon = 0x0;
        private const uint ShgfiSmallIcon = 0x1;
        /// <summary>
        /// With this flag the shell does not touch the disk. It uses only the name's extension and
        /// the given attributes, so the file need not exist.
        /// </summary>
        private const uint ShgfiUseFileAttributes = 0x10;

        /// <summary>
        /// The icon of the files with that extension, for example <c>.txt</c>.
        /// </summary>
        internal static Icon ExtractIcon(string extension, IconSize iconSize)
        {
            // A bare extension works only because this overload adds the use-file-attributes flag.
            return ExtractIcon(extension, (int)FileAttributeNormal, iconSize == IconSize.Large);
        }

        /// <summary>
        /// The icon of an existing file or folder.
        /// </summary>
        internal static Icon ExtractIcon(string path, IconSize iconSize, bool isDirectory)
        {
            var shellFileInfo = default(ShellInfo.ShellFileInfo);
            // The return value is ignored. Failure is detected in ToIcon through a zero hIcon.
            ShellInfo.SHGetFileInfo(path, isDirectory ? FileAttributeDirectory : FileAttributeNormal, ref shellFileInfo,
                                    (uint)Marshal.SizeOf(shellFileInfo), IconFlags(iconSize == IconSize.Large));

            return ToIcon(shellFileInfo.hIcon, path);
        }

        /// <summary>
        /// The icon of an existing folder, whose path <paramref name="pszPath"/> points to as a zero-terminated unicode string.
        /// </summary>
        internal static Icon ExtractIcon(IntPtr pszPath, IconSize iconSize)
        {
            var shellFileInfo = default(ShellInfo.ShellFileInfo);
            ShellInfo.SHGetFileInfo(pszPath, FileAttributeDirectory, ref shellFileInfo,
                                    (uint)Marshal.SizeOf(shellFileInfo), IconFlags(iconSize == IconSize.Large));

            // The path string is read back only for the error message. The pointer must stay valid
            // during the call.
            return ToIcon(shellFileInfo.hIcon, Marshal.PtrToStringUni(pszPath));
        }

        /// <summary>
        /// The icon of a file or folder with that name and those attributes, that need not exist.
        /// </summary>
        internal static Icon ExtractIcon(string fileName, int attributes, bool large)
        {
            var shellFileInfo = default(ShellInfo.ShellFileInfo);
            ShellInfo.SHGetFileInfo(fileName, (uint)attributes, ref shellFileInfo,
                                    (uint)Marshal.SizeOf(shellFileInfo), IconFlags(large) | ShgfiUseFileAttributes);

            return ToIcon(shellFileInfo.hIcon, fileName);
        }

        private static uint IconFlags(bool large)
        {
            return ShgfiIcon | (large ? ShgfiLargeIcon : ShgfiSmallIcon);
        }

        /// <summary>
        /// Copies the shell's icon into an <see cref="Icon"/> of its own, and frees the shell's.
        /// </summary>
        private static Icon ToIcon(IntPtr iconHandle, string path)
        {
            // A zero handle means the shell gave no icon, and this throws instead of returning
            // null.
            if (iconHandle == IntPtr.Zero)
                throw new UnableToGetIconImageList(string.Format("The shell has no icon for '{0}'.", path));

            try
            {
                // Icon.FromHandle does not own the handle. The clone is a copy the caller owns, so
                // DestroyIcon can release the shell's handle in the finally block.
                using (var shellIcon = Icon.FromHandle(iconHandle))
                {
                    return (Icon)shellIcon.Clone();
                }
            }
            finally
            {
                DestroyIcon(iconHandle);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyIcon(IntPtr hIcon);
    }
}
