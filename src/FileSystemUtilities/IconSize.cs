namespace FileSystemUtilities
{
    /// <summary>
    /// The shell's icon sizes.
    /// </summary>
    public enum IconSize
    {
        /// <summary>The small icon, 16 by 16 pixels.</summary>
        Small,

        /// <summary>The large icon, 32 by 32 pixels.</summary>
        Large
    }
}
