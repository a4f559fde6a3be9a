/*
 * Runs a fixed walk-through under the folder given as its single argument. It builds paths for an
 * "example" folder holding a "nested" folder and a note file, creates them and writes the file. It
 * prints what the library reports for the file, then renames the file and the folder. It reads
 * icon sizes for .txt and for the renamed folder, deletes the renamed tree and exits with code 0.
 */
using System;

namespace FileSystemUtilities.Example
{
    /// <summary>
    /// Creates, renames and deletes a folder and a file in the folder named on the command line, and shows their icons' sizes.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Only exactly one argument, the parent folder, is accepted; any other count prints
            // usage to standard error and exits with code 1.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: FileSystemUtilities.Example <folder>");
                return 1;
            }

            var folder = System.IO.Path.Combine(args[0], "example");
            var nested = System.IO.Path.Combine(folder, "nested");
            // With argument C:\temp this gives C:\temp\example\nested\note.txt, two levels below
            // the argument.
            var file = System.IO.Path.Combine(nested, "note.txt");

            Console.WriteLine("Directory.Create {0}: {1}", nested, Directory.Create(nested));
            // System.IO.File.WriteAllText throws if the nested folder is missing, so this step
            // depends on the create call above.
            System.IO.File.WriteAllText(file, "Hello, FileSystemUtilities!");
            Console.WriteLine("File.Exists {0}: {1}", file, File.Exists(file));
            Console.WriteLine("File.GetLength: {0} bytes", File.GetLength(file));
            Console.WriteLine("File.GetModifiedTime: {0}", File.GetModifiedTime(file));

            var renamedFile = System.IO.Path.Combine(nested, "renamed.txt");
            // The file is renamed before its folder, because after the folder rename the old file
            // path no longer leads to it.
            Console.WriteLine("File.Rename to {0}: {1}", renamedFile, File.Rename(file, renamedFile));
            var renamedFolder = System.IO.Path.Combine(args[0], "example-renamed");
            Console.WriteLine("Directory.Rename to {0}: {1}", renamedFolder, Directory.Rename(folder, renamedFolder));

            var smallIcon = IconExtractor.Instance.GetIconForExtension(".txt", IconSize.Small, true);
            var largeIcon = IconExtractor.Instance.GetIconForExtension(".txt", IconSize.Large, true);
            // The folder icon is looked up by the new name, the only path left after the rename.
            var folderIcon = IconExtractor.Instance.GetFolderIcon(renamedFolder, IconSize.Large);
            Console.WriteLine("Icons of .txt: small {0}x{1}, large {2}x{3}", smallIcon.Width, smallIcon.Height, largeIcon.Width, largeIcon.Height);
            Console.WriteLine("Icon of {0}: {1}x{2}", renamedFolder, folderIcon.Width, folderIcon.Height);

            Console.WriteLine("Directory.Delete {0}: {1}", renamedFolder, Directory.Delete(renamedFolder, true));
            Console.WriteLine("Directory.Exists {0}: {1}", renamedFolder, Directory.Exists(renamedFolder));
            return 0;
        }
    }
}
