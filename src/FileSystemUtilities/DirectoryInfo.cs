using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace FileSystemUtilities
{
    /// <summary>
    /// Provides methods for accessing files and folders on a NTFS volume.
    /// </summary>
    public sealed class DirectoryInfo : IDirectoryInfo
    {
        /// <summary>
        /// FindFirstFile reports failure with INVALID_HANDLE_VALUE (-1), not zero, so handles are
        /// compared against this value rather than IntPtr.Zero.
        /// </summary>
        private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        #region IDirectoryInfo Members

        /// <summary>
        /// Gets a collection of files and folders for the specified directory path and seearch pattern - collection may be empty if the specified folder has no files or folders. The retrieved files and folders are not sorted in any way - undefined sorting.
        /// </summary>
        /// <param name="path">Absolute path to the folder, for example <c>c:\windows</c></param>
        /// <param name="listingType">Specifies whether retrieving all meta-data from file and folder information or just their names.</param>
        public Collection<IFileSystemItem> GetFilesAndDirectories(string path, ListingType listingType)
        {
            // Files come first, then folders. Neither group is sorted, and each group falls back
            // to native enumeration on its own.
            var list = new List<IFileSystemItem>();

            var filesources = GetFiles(path, "*.*", SearchOption.TopDirectoryOnly, listingType);
            var directorysources = GetDirectories(path, "*.*", listingType);

            list.AddRange(filesources);
            list.AddRange(directorysources);

            return new Collection<IFileSystemItem>(list);
        }

        /// <summary>
        /// Gets a collection of files - but not folders from the specified search pattern and specified folder - collection may be empty if no
        /// file matches the pattern. The collection does not contain system files, nor hidden files unless Explorer is set to show them, and it is not sorted in any way.
        /// </summary>
        /// <param name="directoryPath">Path to the folder to search for, for example <c>c:\windows\system32</c></param>
        /// <param name="searchPattern">A file search pattern, for example <c>*.exe,*.ocx</c></param>
        /// <param name="searchOption">Options that specify if file lookup should be recursive</param>
        /// <param name="listingType">Specifies whether retrieving all meta-data from file and folder information or just their names.</param>
        public IEnumerable<IFileSystemItem> GetFiles(string directoryPath, string searchPattern,
                                                           SearchOption searchOption, ListingType listingType)
        {
            try
            {
                var collection = new Collection<IFileSystemItem>();
                // The Explorer setting is read once per call, not once per item.
                var isShowHidden = IsShowHiddenFilesInExplorer();

                using (IEnumerator<FileInfo> enumerator = GetFilesCore(directoryPath, searchPattern, searchOption).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        FileInfo info = enumerator.Current;

                        FileSystemItem item = CreateFileItem(info, listingType);
                        // A hidden item is dropped unless Explorer shows hidden files. System
                        // files were already removed in GetFilesCore.
                        if (item.IsHidden && !isShowHidden)
                        {
                            continue;
                        }

                        collection.Add(item);
                    }
                }

                return collection;
            }
            catch (PathTooLongException)
            {
                // The catch covers the whole loop, so any partly built list is discarded. The
                // native fallback keeps hidden and system files, unlike the loop above.
                return GetLongPathFiles(directoryPath, searchPattern, searchOption, listingType);
            }
        }

        /// <summary>
        /// Gets a collection of folders from the specified search pattern and specified folder - collection 
        /// may be empty if no file matches the pattern. The collection does not contain system folders, nor hidden folders unless 
        /// Explorer is set to show them, and it is not sorted in any way.
        /// </summary>
        /// <param name="path">Path to the folder to search for, for example <c>c:\windows\system32</c></param>
        /// <param name="pattern">A file search pattern, for example <c>*.exe,*.ocx</c></param>
        /// <param name="listingType">Specifies whether retrieving all meta-data from file and folder information or just their names.</param>
        public IEnumerable<IFileSystemItem> GetDirectories(string path, string pattern, ListingType listingType)
        {
            try
            {
                var collection = new Collection<FileSystemItem>();

                var isShowHidden = IsShowHiddenFilesInExplorer();

                using (IEnumerator<System.IO.DirectoryInfo> enumerator = GetDirectoriesCore(path, pattern).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        System.IO.DirectoryInfo info = enumerator.Current;

                        FileSystemItem item = ConvertToFileSystemItem(info, listingType);
                        if (item.IsHidden && !isShowHidden)
                        {
                            continue;
                        }

                        collection.Add(item);
                    }
                }

                return collection;
            }
            catch (PathTooLongException)
            {
                // As with files, the fallback lists hidden and system folders too. It leaves out
                // only "." and "..".
                return GetLongPathDirectories(path, pattern, listingType);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A long listing adds the times and the hidden flag. A short one passes only the name, the
        /// path, false for "not a folder" and the length.
        /// </summary>
        internal FileSystemItem CreateFileItem(FileInfo info, ListingType listing)
        {
            if (listing != ListingType.Short)
            {
                return new FileSystemItem(
                    info.Name,
                    info.FullName,
                    false,
                    info.Length,
                    info.LastWriteTime,
                    info.CreationTime,
                    info.LastAccessTime,
                    (info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden);
            }

            return new FileSystemItem(info.Name, info.FullName, false, info.Length);
        }

        /// <summary>
        /// The third argument is true for folders and false for files, as in CreateFileItem and
        /// CreateLong. Items from find data are never marked hidden.
        /// </summary>
        private FileSystemItem ConvertToFileSystemItem(string path, FindData info, ListingType listing)
        {
            // The cast must come before the shift: a uint shifted by 32 is shifted by 0 in C#.
            // With high = 1 and low = 5 the size is 4294967301.
            long size = ((long)info.nFileSizeHigh << 32) + info.nFileSizeLow;

            if (listing == ListingType.Short)
            {
                return new FileSystemItem(
                    Path.GetFileName(path),
                    path,
                    !IsFileFromMetaData(info),
                    size);
            }

            DateTime lastWriteTime = GetDateTimeFromFileTime(info.ftLastWriteTime);
            DateTime creationTime = GetDateTimeFromFileTime(info.ftCreationTime);
            DateTime lastAccessTime = GetDateTimeFromFileTime(info.ftLastAccessTime);

            return new FileSystemItem(
                Path.GetFileName(path),
                path,
                !IsFileFromMetaData(info),
                size,
                lastWriteTime,
                creationTime,
                lastAccessTime,
                false);
        }

        /// <summary>
        /// Folder items built from FileSystemInfo always have size 0.
        /// </summary>
        private FileSystemItem ConvertToFileSystemItem(FileSystemInfo info, ListingType listing)
        {
            if (listing == ListingType.Short)
                return CreateShort(info);

            return CreateLong(info);
        }

        private FileSystemItem CreateLong(FileSystemInfo info)
        {
            return new FileSystemItem(
                info.Name,
                info.FullName,
                true,
                0,
                info.LastWriteTime,
                info.CreationTime,
                info.LastAccessTime,
                (info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden);
        }

        private FileSystemItem CreateShort(FileSystemInfo info)
        {
            return new FileSystemItem(
                info.Name,
                info.FullName,
                true,
                0);
        }

        /// <summary>
        /// Gets a collection of folders from the specified search pattern, specified folder and a filter - collection 
        /// may be empty if no file matches the pattern. The collection is not sorted in any way.
        /// This is being called when the regular Directory.GetFiles execution failes with PathTooLongException
        /// </summary>
        /// <param name="path">Path to the folder to search for, for example <c>c:\windows\system32</c></param>
        /// <param name="pattern">A folder search pattern, for example <c>*.exe,*.ocx</c></param>
        /// <param name="listingType">Describes how upcoming listings should handle meta-data (file properties) explicitly or implicitly.</param>
        private IEnumerable<IFileSystemItem> GetLongPathDirectories(string path, string pattern,
                                                                          ListingType listingType)
        {
            var collection = new Collection<IFileSystemItem>();
            IntPtr findHandle;
            FindData data;

            // GetFileAttributes will trim and crop to MAX_PATH (260) chars
            // so extended paths are necessary for path names longer than 260 chars on NTFS volumes
            if (Path.IsPathTooLong(path))
                path = Path.ExtendPath(path);

            // Trailing backslashes are trimmed first, so "c:\dir\" and "c:\dir" both search
            // "c:\dir\" + pattern.
            findHandle = NativeKernelMethods.FindFirstFile(
                path.TrimEnd('\\') + @"\" + pattern,
                out data);

            // A missing folder or no match gives the -1 handle, and the result is an empty
            // collection rather than an error.
            if (findHandle != InvalidHandleValue)
            {
                try
                {
                    do
                    {
                        string filename = data.cFileName;
                        // The "." and ".." entries carry the folder attribute and must be
                        // excluded, or the folder and its parent would be listed.
                        bool isDirectory = (data.dwFileAttributes & FileAttributeFlags.Attributes.Directory) != 0 &&
                                           filename != "." && filename != "..";

                        if (isDirectory)
                        {
                            // Item paths are built from the possibly extended path, so their
                            // FullPath keeps whatever form ExtendPath gave it.
                            collection.Add(ConvertToFileSystemItem(Path.Combine(path, filename), data, listingType));
                        }
                    } while (NativeKernelMethods.FindNextFile(findHandle, out data));
                }
                finally
                {
                    // A find handle is released with FindClose. The finally block runs even if
                    // building an item throws.
                    NativeKernelMethods.FindClose(findHandle);
                }
            }

            return collection;
        }

        /// <summary>
        /// Gets a collection of files from the specified search pattern and specified folder - collection 
        /// may be empty if no file matches the pattern. The collection is not sorted in any way.
        /// This is being called when the regular Directory.GetFiles execution failes with PathTooLongException.
        /// </summary>
        /// <param name="path">Path to the folder to search for, for example <c>c:\windows\system32</c></param>
        /// <param name="pattern">A folder search pattern, for example <c>*.exe,*.ocx</c></param>
        private IEnumerable<IFileSystemItem> GetLongPathFiles(
            string path,
            string pattern,
            SearchOption searchOption,
            ListingType listingType)
        {
            // GetFileAttributes will trim and crop to MAX_PATH (260) chars
            // so extended paths are necessary for path names longer than 260 chars on NTFS volumes
            if (Path.IsPathTooLong(path))
                path = Path.ExtendPath(path);

            Collection<IFileSystemItem> collection = GetLongPathFilesIncludingHidden(path, pattern, listingType);

            // Subfolders are listed with "*.*", so the pattern only filters file names. Each
            // subfolder goes through GetFiles again: it tries the managed path first, filters
            // hidden items there, and always uses a short listing whatever listingType the caller
            // asked for.
            if (searchOption == SearchOption.AllDirectories)
            {
                IEnumerable<IFileSystemItem> directories = GetDirectories(path, "*.*", ListingType.Short);
                IEnumerable<IFileSystemItem> files = directories.SelectMany(d => GetFiles(d.FullPath, pattern, searchOption, ListingType.Short));
                foreach (IFileSystemItem info in files)
                    collection.Add(info);
            }

            return collection;
        }

        private Collection<IFileSystemItem> GetLongPathFilesIncludingHidden(string path, string pattern, ListingType listingType)
        {
            IntPtr findHandle;
            FindData data;

            findHandle = NativeKernelMethods.FindFirstFile(
                path.TrimEnd('\\') + @"\" + pattern,
                out data);

            Collection<IFileSystemItem> collection = new Collection<IFileSystemItem>();

            if (findHandle != InvalidHandleValue)
            {
                try
                {
                    do
                    {
                        // Only entries without the folder bit are kept, which also drops "." and
                        // "..".
                        if (IsFileFromMetaData(data))
                        {
                            collection.Add(ConvertToFileSystemItem(Path.Combine(path, data.cFileName), data, listingType));
                        }
                    } while (NativeKernelMethods.FindNextFile(findHandle, out data));
                }
                finally
                {
                    NativeKernelMethods.FindClose(findHandle);
                }
            }

            return collection;
        }

        /// <summary>
        /// With AllDirectories the managed call recurses by itself. A PathTooLongException anywhere
        /// in the tree restarts the whole listing through the native fallback.
        /// </summary>
        private IEnumerable<FileInfo> GetFilesCore(string directoryPath, string searchPattern, SearchOption searchOption)
        {
            System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(directoryPath);
            FileInfo[] files = info.GetFiles(searchPattern, searchOption);
            return files.Where<FileInfo>(o => (o.Attributes & FileAttributes.System) != FileAttributes.System);
        }

        private IEnumerable<System.IO.DirectoryInfo> GetDirectoriesCore(string directoryPath, string searchPattern)
        {
            System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(directoryPath);
            System.IO.DirectoryInfo[] dirs = info.GetDirectories(searchPattern);
            return dirs.Where<System.IO.DirectoryInfo>(o => (o.Attributes & FileAttributes.System) != FileAttributes.System);
        }

        /// <summary>
        /// The cast before the shift is needed, as for the file size. DateTime.FromFileTime returns
        /// local time with Kind Local.
        /// </summary>
        private DateTime GetDateTimeFromFileTime(FileTime fileTime)
        {
            return DateTime.FromFileTime(((long)fileTime.dwHighDateTime << 32) + fileTime.dwLowDateTime);
        }

        private bool IsFileFromMetaData(FindData data)
        {
            // Only the folder bit (0x10) is tested. Every other attribute leaves an entry counted
            // as a file.
            return (data.dwFileAttributes & FileAttributeFlags.Attributes.Directory) == 0;
        }

        /// <summary>
        /// Verifies if the Explorer setting is set to show hidden files and/or folders.
        /// </summary>
        private bool IsShowHiddenFilesInExplorer()
        {
            // Hidden files are shown only when Explorer's "Hidden" value reads "1". Any other
            // value, a missing value or a missing key gives false, because Convert.ToString of
            // null is empty.
            bool enabled = false;

            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", false);

            if (key != null)
            {
                string value = Convert.ToString(key.GetValue("Hidden"));

                if (value == "1")
                    enabled = true;

                key.Close();
            }

            return enabled;
        }

        #endregion
    }
}
