namespace FileSystemUtilities
{
    /// <summary>
    /// Folders whose icon the shell gives from their file attributes alone.
    /// </summary>
    public enum SpecialFolder
    {
        /// <summary>A plain folder (FILE_ATTRIBUTE_DIRECTORY).</summary>
        Folder = 0x10
    }
}
