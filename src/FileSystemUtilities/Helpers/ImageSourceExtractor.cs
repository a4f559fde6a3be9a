using System;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;

namespace FileSystemUtilities
{
    /// <summary>
    /// Wraps the functionality of the <see cref="IconExtractor"/> to work 
    /// with <see cref="ImageSource"/> objects.
    /// </summary>
    public sealed class ImageSourceExtractor
    {
        private static readonly Lazy<ImageSourceExtractor> instance = new Lazy<ImageSourceExtractor>(() => new ImageSourceExtractor());
        private readonly IDictionary<string, ImageSource> imageSourceCache;
        private static ImageSource folderImageSource;

        /// <summary>
        /// Each instance created here keeps its own cache, separate from the singleton's.
        /// </summary>
        public ImageSourceExtractor()
        {
            imageSourceCache = new Dictionary<string, ImageSource>();
        }

        /// <summary>
        /// Gets the singleton instance of the <see cref="ImageSourceExtractor"/> class.
        /// </summary>
        public static ImageSourceExtractor Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// <para>
        /// Retrieves the icon associated with the given file extension. If 
        /// <paramref name="useCachedImageSource"/> is set to true, images are 
        /// cached for each unique file extension.
        /// </para>
        /// <para>
        /// For example, only one image will be retrieved from the
        /// operating system for all files with the .txt file extension. Subsequent requests 
        /// for the icons of other .txt files will return the cached 
        /// <see cref="ImageSource"/> instance.
        /// </para>
        /// </summary>
        /// <param name="extension">The file extension to extract the icon from.</param>
        /// <param name="useCachedImageSource">Indicates whether to return a cached <see cref="ImageSource"/> instance or not.</param>
        /// <returns></returns>
        public ImageSource GetImageSourceForExtension(string extension, bool useCachedImageSource)
        {
            // Keys are the extension strings as passed, compared case-sensitively, so ".txt" and
            // ".TXT" are cached separately.
            if (useCachedImageSource)
            {
                if (imageSourceCache.ContainsKey(extension))
                {
                    return imageSourceCache[extension];
                }
            }

            var icon = IconExtractor.Instance.GetIconForExtension(extension, IconSize.Small, false);
            var imageSource = ToImageSource(icon);
            // Frozen image sources are read-only and can be shared across threads.
            imageSource.Freeze();

            // With caching off, the cache is neither read nor written.
            if (useCachedImageSource)
            {
                imageSourceCache.Add(extension, imageSource);
            }

            // The icon is disposed only after the bitmap source has been built from its handle.
            if(icon != null)
                icon.Dispose();
            return imageSource;
        }

        public static ImageSource GetFolderImageSource(string folderPath)
        {
            // Results here are not cached; every call asks for a new icon.
            if (string.IsNullOrEmpty(folderPath)) throw new ArgumentNullException();

            var icon = IconExtractor.Instance.GetFolderIcon(folderPath, IconSize.Small);
            var imageSource = ToImageSource(icon);
            imageSource.Freeze();
            return imageSource;
        }

        public static ImageSource GetFolderImageSource()
        {
            var icon = IconExtractor.Instance.GetFolderIcon(System.IO.Path.GetTempPath(), IconSize.Small);
            // The first result is kept in a static field, so every later call returns the same
            // frozen instance.
            if (folderImageSource != null) return folderImageSource;
            folderImageSource = ToImageSource(icon);
            folderImageSource.Freeze();
            return folderImageSource;
        }

        private static ImageSource ToImageSource(System.Drawing.Icon icon)
        {
            // Int32Rect.Empty converts the whole icon rather than a region of it.
            var imageSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            return imageSource;
        }
    }
}
