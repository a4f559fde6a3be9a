namespace FileSystemUtilities
{
    /// <summary>
    /// Specifies how much of a file's or folder's information a listing retrieves.
    /// </summary>
    public enum ListingType
    {
        /// <summary>The names only.</summary>
        Short,

        /// <summary>All meta-data: times and attributes too.</summary>
        Long
    }
}
