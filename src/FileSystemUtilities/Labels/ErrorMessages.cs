namespace FileSystemUtilities.Labels
{
    /// <summary>
    /// The texts the library shows: type descriptions, and the composite formats of its error messages.
    /// </summary>
    internal static class ErrorMessages
    {
        /// <summary>A folder's type description.</summary>
        public static string Folder()
        {
            return "File folder";
        }

        /// <summary>The extension of files described as folders (application bundles).</summary>
        public static string AppExtension()
        {
            // Includes the leading dot.
            return ".app";
        }

        /// <summary>{0}: error code, {1}: path, {2}: the system's description.</summary>
        public static string CreateDirectoryError()
        {
            // Argument 0 is the error code even though it appears second in the text. Callers must
            // pass the arguments in the documented order, not in text order.
            return "Unable to create the folder {1} (error {0}): {2}.";
        }

        /// <summary>{0}: error code, {1}: original path, {2}: new path, {3}: the system's description.</summary>
        public static string RenameDirectoryError()
        {
            // The arguments are four, with the same order rule: the code first, then both paths,
            // then the system's description.
            return "Unable to rename the folder {1} to {2} (error {0}): {3}.";
        }

        /// <summary>{0}: error code, {1}: path, {2}: the system's description.</summary>
        public static string DeleteDirectoryError()
        {
            return "Unable to delete the folder {1} (error {0}): {2}.";
        }

        /// <summary>Moving a file. {0}: error code, {1}: existing path, {2}: new path, {3}: the system's description.</summary>
        public static string MoveFileError()
        {
            return "Unable to move the file {1} to {2} (error {0}): {3}.";
        }

        /// <summary>Deleting a file. {0}: error code, {1}: path, {2}: the system's description.</summary>
        public static string DeleteFileError()
        {
            return "Unable to delete the file {1} (error {0}): {2}.";
        }
    }
}
