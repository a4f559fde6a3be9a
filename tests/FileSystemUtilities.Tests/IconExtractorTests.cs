/*
 * Checks IconExtractor's icons by their width: 16 pixels for IconSize.Small and 32 for Large. It
 * covers icons looked up by extension through a cache, folder icons by path string or by a pointer
 * to a zero-terminated unicode path, and the special folder icon.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace FileSystemUtilities.Tests
{
    public class IconExtractorTests : TempFolderTest
    {
        [Fact]
        public void GetIconForExtensionGivesSmallAndLargeIconsAndCachesThem()
        {
            var extractor = new IconExtractor();

            var small = extractor.GetIconForExtension(".txt", IconSize.Small, true);
            var large = extractor.GetIconForExtension(".txt", IconSize.Large, true);
            Assert.Equal(16, small.Width);
            Assert.Equal(32, large.Width);

            // With the third argument true, the cached instance comes back. With false, the call
            // returns a different instance, and after ClearIconsList a fresh one is returned.
            Assert.Same(small, extractor.GetIconForExtension(".txt", IconSize.Small, true));
            Assert.NotSame(small, extractor.GetIconForExtension(".txt", IconSize.Small, false));

            extractor.ClearIconsList();
            Assert.NotSame(small, extractor.GetIconForExtension(".txt", IconSize.Small, true));
        }

        [Fact]
        public void GetFolderIconNeedsAnExistingFolder()
        {
            Assert.Equal(32, IconExtractor.Instance.GetFolderIcon(Root, IconSize.Large).Width);
            // An empty path throws ArgumentNullException, and a folder that does not exist throws
            // UnableToGetIconImageList.
            Assert.Throws<ArgumentNullException>(() => IconExtractor.Instance.GetFolderIcon("", IconSize.Large));
            Assert.Throws<UnableToGetIconImageList>(() => IconExtractor.Instance.GetFolderIcon(System.IO.Path.Combine(Root, "missing"), IconSize.Large));
        }

        [Fact]
        public void GetFolderIconTakesAPointerToThePath()
        {
            // The path is copied to unmanaged memory, which the test owns and frees in the finally
            // block.
            var pszPath = Marshal.StringToHGlobalUni(Root);
            try
            {
                Assert.Equal(16, IconExtractor.Instance.GetFolderIcon(pszPath, IconSize.Small).Width);
            }
            finally
            {
                Marshal.FreeHGlobal(pszPath);
            }
        }

        [Fact]
        public void GetSpecialFolderIconGivesSmallAndLargeFolderIcons()
        {
            Assert.Equal(16, IconExtractor.Instance.GetSpecialFolderIcon(SpecialFolder.Folder, IconSize.Small).Width);
            Assert.Equal(32, IconExtractor.Instance.GetSpecialFolderIcon(SpecialFolder.Folder, IconSize.Large).Width);
        }
    }
}
