namespace FileSystemUtilities
{
    /// <summary>
    /// The access permissions of a file or folder, as a listing's source gives them.
    /// </summary>
    public sealed class Permissions
    {
    }
}
