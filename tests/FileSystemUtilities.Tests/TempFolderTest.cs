using System;
using System.Diagnostics;
using System.Linq;

namespace FileSystemUtilities.Tests
{
    /// <summary>
    /// Gives each test a folder of its own under the temp folder, and removes it afterwards.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        /// <summary>
        /// Each level adds a separator plus a 250-char name, so 18 × 251 = 4,518 chars past Root,
        /// beyond the 4,096 limit.
        /// </summary>
        private const int DeepFolderLevels = 18;

        /// <summary>The last write time of the deep folder's file.txt.</summary>
        protected static readonly DateTime DeepFileModified = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        /// <summary>
        /// A new GUID per instance keeps tests from sharing a folder.
        /// </summary>
        protected readonly string Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fsu-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            System.IO.Directory.CreateDirectory(Root);
        }

        public void Dispose()
        {
            // rm removes folders past the path limit, which System.IO can't reach
            using (var rm = Process.Start("rm", "-rf \"" + Root + "\""))
            {
                // Waiting makes sure the folder is gone before Dispose returns.
                rm.WaitForExit();
            }
        }

        /// <summary>
        /// Makes a folder whose path is past Mono's limit of about 4,096 chars, holding file.txt ("hello", last written at DeepFileModified):
        /// short names first, then renamed to long ones from the deepest up, so that each rename uses a short path.
        /// </summary>
        protected string MakeDeepFolder()
        {
            var shortPath = Root;
            for (var i = 0; i < DeepFolderLevels; i++)
                shortPath = System.IO.Path.Combine(shortPath, "d");

            System.IO.Directory.CreateDirectory(shortPath);
            System.IO.File.WriteAllText(System.IO.Path.Combine(shortPath, "file.txt"), "hello");
            // Set after writing, since the write itself would update the time.
            System.IO.File.SetLastWriteTimeUtc(System.IO.Path.Combine(shortPath, "file.txt"), DeepFileModified);

            var longName = new string('n', 250);
            // The parent of the old short path still exists under its short name, because parents
            // are only renamed on later passes.
            for (var path = shortPath; path != Root; path = System.IO.Path.GetDirectoryName(path))
                System.IO.Directory.Move(path, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), longName));

            // Built by hand, since the long path can't be checked through System.IO.
            return Root + string.Concat(Enumerable.Repeat("/" + longName, DeepFolderLevels));
        }
    }
}
