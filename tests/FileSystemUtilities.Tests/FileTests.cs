/*
 * Checks File's rename, move, delete, length and modified-time calls on files under Root, both at
 * short paths and inside MakeDeepFolder's deep folder. Failures must arrive as a Win32Exception
 * that carries the native error code and a message built from ErrorMessages' formats.
 */
using System;
using System.ComponentModel;
using Xunit;

namespace FileSystemUtilities.Tests
{
    public class FileTests : TempFolderTest
    {
        [Fact]
        public void RenameAndMoveGiveTheFileItsNewPath()
        {
            var first = System.IO.Path.Combine(Root, "first.txt");
            var second = System.IO.Path.Combine(Root, "second.txt");
            var third = System.IO.Path.Combine(Root, "third.txt");
            System.IO.File.WriteAllText(first, "hello");

            Assert.True(File.Rename(first, second));
            Assert.True(File.Move(second, third));
            Assert.False(System.IO.File.Exists(first));
            Assert.False(System.IO.File.Exists(second));
            Assert.Equal("hello", System.IO.File.ReadAllText(third));

            // first is already gone, so moving it again fails with native error 2. Unlike in the
            // deep-path cases, this message shows the paths without the extended-length prefix.
            var e = Assert.Throws<Win32Exception>(() => File.Move(first, second));
            Assert.Equal(2, e.NativeErrorCode);
            Assert.StartsWith("Unable to move the file " + first + " to " + second + " (error 2): '", e.Message);
        }

        [Fact]
        public void DeleteRemovesFilesAndRefusesFolders()
        {
            var file = System.IO.Path.Combine(Root, "file.txt");
            System.IO.File.WriteAllText(file, "hello");
            var deepFolder = MakeDeepFolder();

            Assert.True(File.Delete(file));
            Assert.False(System.IO.File.Exists(file));

            Assert.True(File.Delete(deepFolder + "/file.txt"));
            Assert.False(File.Exists(deepFolder + "/file.txt"));
            // Deleting a file that is already gone returns false rather than throwing.
            Assert.False(File.Delete(deepFolder + "/file.txt"));

            // Passing a folder to File.Delete throws with error 5, and the message shows the
            // extended-length path.
            var e = Assert.Throws<Win32Exception>(() => File.Delete(deepFolder));
            Assert.Equal(5, e.NativeErrorCode);
            Assert.StartsWith(@"Unable to delete the file \\?\" + deepFolder + " (error 5): '", e.Message);
        }

        [Fact]
        public void LengthAndModifiedTimeAreTheFilesOwn()
        {
            var file = System.IO.Path.Combine(Root, "file.txt");
            System.IO.File.WriteAllText(file, "hello world");
            var deepFolder = MakeDeepFolder();

            Assert.Equal(11, File.GetLength(file));
            Assert.Equal(System.IO.File.GetLastWriteTime(file), File.GetModifiedTime(file));

            Assert.Equal(5, File.GetLength(deepFolder + "/file.txt"));
            var deepModified = File.GetModifiedTime(deepFolder + "/file.txt");
            // The deep file's time was set in UTC, so GetModifiedTime must convert it to local
            // time and mark it Local.
            Assert.Equal(DeepFileModified.ToLocalTime(), deepModified);
            Assert.Equal(DateTimeKind.Local, deepModified.Kind);

            // A missing file gives a length of 0 rather than an exception.
            Assert.Equal(0, File.GetLength(System.IO.Path.Combine(Root, "missing.txt")));
        }
    }
}
