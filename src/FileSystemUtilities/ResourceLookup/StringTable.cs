using System.Collections.Generic;

namespace FileSystemUtilities.ResourceLookup
{
    /// <summary>
    /// The library's string table, read by entry number.
    /// </summary>
    internal static class StringTable
    {
        private static readonly IDictionary<int, string> Entries = new Dictionary<int, string>
        {
            { 38, "''" },
            { 41, "'{0}'" }
        };

        public static string ReadInternedString(int entry)
        {
            return Entries[entry];
        }
    }
}
