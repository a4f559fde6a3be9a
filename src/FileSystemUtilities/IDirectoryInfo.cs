/*
 * Declares listing calls for a folder: one returns its files and folders together in a Collection,
 * while the other two return files, by pattern and search depth, or folders, by pattern, as
 * enumerables.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace FileSystemUtilities
{
    /// <summary>
    /// Lists the files and folders of a folder.
    /// </summary>
    public interface IDirectoryInfo
    {
        Collection<IFileSystemItem> GetFilesAndDirectories(string path, ListingType listingType);

        IEnumerable<IFileSystemItem> GetFiles(string directoryPath, string searchPattern, SearchOption searchOption, ListingType listingType);

        IEnumerable<IFileSystemItem> GetDirectories(string path, string pattern, ListingType listingType);
    }
}
