/*
 * Checks Directory's exists, create, rename and delete calls against real folders under the
 * per-test Root from TempFolderTest. This includes a folder from MakeDeepFolder, whose path
 * exceeds the platform's path limit. Short-path setup uses System.IO, while deep paths are reached
 * only through the library's own calls.
 */
using System.ComponentModel;
using Xunit;

namespace FileSystemUtilities.Tests
{
    public class DirectoryTests : TempFolderTest
    {
        [Fact]
        public void ExistsTellsFoldersFilesAndMissingPathsApart()
        {
            var file = System.IO.Path.Combine(Root, "file.txt");
            System.IO.File.WriteAllText(file, "hello");
            var missing = System.IO.Path.Combine(Root, "missing");
            var deepFolder = MakeDeepFolder();

            // Exists must return true only for the kind it names: a file is not a folder and a
            // folder is not a file, even at a deep path.
            Assert.True(Directory.Exists(Root));
            Assert.False(Directory.Exists(file));
            Assert.False(Directory.Exists(missing));
            Assert.True(Directory.Exists(deepFolder));

            Assert.True(File.Exists(file));
            Assert.False(File.Exists(Root));
            Assert.False(File.Exists(missing));
            Assert.True(File.Exists(deepFolder + "/file.txt"));
        }

        [Fact]
        public void CreateMakesMissingParents()
        {
            var path = System.IO.Path.Combine(Root, "a", "b", "c");

            Assert.True(Directory.Create(path));
            Assert.True(System.IO.Directory.Exists(path));
        }

        [Fact]
        public void CreatePastThePathLimitCallsCreateDirectory()
        {
            var deepFolder = MakeDeepFolder();

            Assert.True(Directory.Create(deepFolder + "/new"));
            Assert.True(Directory.Exists(deepFolder + "/new"));

            // Creating under a missing parent past the limit does not build the parents. Native
            // error 3 surfaces in a Win32Exception, and its message, formatted from
            // CreateDirectoryError, shows the extended-length path. Only the start of the message
            // is checked, up to the quote that opens the system's description.
            var e = Assert.Throws<Win32Exception>(() => Directory.Create(deepFolder + "/missing/new"));
            Assert.Equal(3, e.NativeErrorCode);
            Assert.StartsWith(@"Unable to create the folder \\?\" + deepFolder + "/missing/new (error 3): '", e.Message);
        }

        [Fact]
        public void RenameMovesAFolderAndChangesTheCaseOfItsName()
        {
            var from = System.IO.Path.Combine(Root, "from");
            var to = System.IO.Path.Combine(Root, "to");
            System.IO.Directory.CreateDirectory(from);

            Assert.True(Directory.Rename(from, to));
            Assert.False(System.IO.Directory.Exists(from));
            Assert.True(System.IO.Directory.Exists(to));

            var upper = System.IO.Path.Combine(Root, "TO");
            // Renaming to the same name in another case must still succeed and leave exactly one
            // folder, spelled TO.
            Assert.True(Directory.Rename(to, upper));
            Assert.Equal(new[] { upper }, System.IO.Directory.GetDirectories(Root));
        }

        [Fact]
        public void DeleteRemovesAFolderWithItsFilesAndSubfolders()
        {
            var folder = System.IO.Path.Combine(Root, "folder");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "sub", "subsub"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "file.txt"), "hello");
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "sub", "file.txt"), "hello");

            Assert.True(Directory.Delete(folder, true));
            Assert.False(System.IO.Directory.Exists(folder));
        }
    }
}
