/*
 * Returns shell icons as System.Drawing.Icon objects, with a per-extension, per-size cache for
 * file icons. A lazily created shared instance is exposed through Instance. The constructor is
 * public, though, so any separately constructed instance keeps its own cache. Folder and
 * special-folder icons are fetched from the shell on every call and are never cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FileSystemUtilities
{
  public sealed class IconExtractor
  {
    private static readonly Lazy<IconExtractor> instance = new Lazy<IconExtractor>(() => new IconExtractor());

    /// <summary>
    /// Keyed first by extension string (exact, case-sensitive dictionary match), then by IconSize.
    /// </summary>
    private readonly IDictionary<string, IDictionary<IconSize, Icon>> iconsList;

    public IconExtractor()
    {
      iconsList = new Dictionary<string, IDictionary<IconSize, Icon>>();
    }

    public static IconExtractor Instance
    {
      get
      {
        return instance.Value;
      }
    }

    /// <summary>
    /// With useCachedIcon true, a hit returns the stored Icon, and a miss extracts the icon and
    /// stores it under the extension and size. With false, the cache is neither read nor written.
    /// Callers share cached Icon objects.
    /// </summary>
    public Icon GetIconForExtension(string extension, IconSize iconSize, bool useCachedIcon)
    {
      if (useCachedIcon == true)
      {
        if (iconsList.ContainsKey(extension) == true)
        {
          if (iconsList[extension].ContainsKey(iconSize) == true)
          {
            return iconsList[extension][iconSize];
          }
        }
      }

      var icon = ShellInterop.IconNative.ExtractIcon(extension, iconSize);

      if (useCachedIcon == true)
      {
        if (iconsList.ContainsKey(extension) == true)
        {
          iconsList[extension].Add(iconSize, icon);
        }
        else
        {
          iconsList.Add(extension, new Dictionary<IconSize, Icon> { { iconSize, icon } });
        }

        return icon;
      }

      return icon;
    }

    /// <summary>
    /// Empties the cache without disposing the Icon objects it held.
    /// </summary>
    public void ClearIconsList()
    {
      iconsList.Clear();
    }

    /// <summary>
    /// Null or empty paths throw ArgumentNullException before any shell call.
    /// </summary>
    public Icon GetFolderIcon(string folderPath, IconSize iconSize)
    {
      if (string.IsNullOrEmpty(folderPath) == true)
      {
        throw new ArgumentNullException();
      }

      var icon = ShellInterop.IconNative.ExtractIcon(folderPath, iconSize, true);

      return icon;      
    }

    public Icon GetFolderIcon(IntPtr pszPath, IconSize iconSize)
    {
      var icon = ShellInterop.IconNative.ExtractIcon(pszPath, iconSize);

      return icon;
    }

    public Icon GetSpecialFolderIcon(SpecialFolder specialFolder, IconSize iconSize)
    {
      // The enum's integer value is passed through. Any size other than Small is requested as the
      // large variant.
      var icon = ShellInterop.IconNative.ExtractIcon("x.x", (int)specialFolder, (iconSize == IconSize.Small) ? false : true);

      return icon;
    }
  }
}
