namespace FileSystemUtilities
{
    /// <summary>
    /// A file or folder of a listing.
    /// </summary>
    public interface IFileSystemItem
    {
        string Name { get; }

        string FullPath { get; }
    }
}
