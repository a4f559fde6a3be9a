/*
 * Wraps one file or folder, local or FTP, as a bindable item with an icon, a shell type name and
 * timestamps. Each constructor assigns a fresh Guid and sets FullPath, which derives FolderPath.
 * Icon and TypeDescription are computed on first read and then cached in their fields. Only
 * IconOpacity, IsInEditMode, DisposeTextBoxEx and IsNewFolder raise PropertyChanged, so bindings
 * to other properties do not refresh when those are set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace FileSystemUtilities
{
  public sealed class FileSystemItem
    : IFileSystemItem, IDisposable, IComparable<FileSystemItem>, INotifyPropertyChanged
  {    
    /// <summary>
    /// Cache for the Icon getter; null means not yet resolved, and assigning null through the
    /// setter forces a fresh lookup.
    /// </summary>
    private ImageSource icon;
    private bool disposed = false;
    private double iconOpacity = 1.0;
    private bool isInEditMode = false;
    private string fullPath;
    /// <summary>
    /// Cache for TypeDescription; a null or empty value is recomputed on the next read.
    /// </summary>
    private string typeDescription;
    private string guid;
    private string name;
    private bool disposeTextBoxEx = false;
    private decimal size;
    private string folderPath;
    private bool isDirectory;
    private bool _isNewFolder = false;
    private DateTime? dtModified;
    private DateTime? dtCreation;
    private DateTime? dtLastAccess;
    private Permissions permissions;
    private bool _isFtpItem = false;
    private bool _isHidden;
    private string _systemSpecificModifiedTime;
    
    ~FileSystemItem()
    {
      Dispose(false);
    }

    public string Guid
    {
      get { return guid; }
      set { guid = value; }
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public decimal Size
    {
      get { return size; }
      private set { size = value; }
    }

    public string FullPath
    {
      get { return fullPath; }
      // Setting FullPath also recomputes FolderPath, so the two never disagree. For example,
      // "C:\a\b.txt" gives FolderPath "C:\a".
      set 
      { 
        fullPath = value;
        SetFolderPath(fullPath);
      }
    }

    public string FolderPath
    {
      get { return folderPath; }
      private set { folderPath = value; }
    }

    public bool IsDirectory
    {
      get { return this.isDirectory; }
      private set { this.isDirectory = value; }
    }

    public DateTime? ModifiedTime
    {
      get { return dtModified; }
      private set { dtModified = value; }
    }

    public DateTime? CreationTime
    {
      get { return dtCreation; }
      private set { dtCreation = value; }
    }

    public DateTime? LastAccessTime
    {
      get { return dtLastAccess; }
      private set { dtLastAccess = value; }
    }

    public Permissions Permissions
    {
      get { return permissions; }
      private set { permissions = value; }
    }

    public string TypeDescription
    {
      // Directories cache the Folder label. Files whose extension equals AppExtension
      // (case-insensitive) also return that label, but it is not cached, so the check repeats on
      // every read. Other files cache whatever the shell reports for the name alone.
      get
      {
        if (string.IsNullOrEmpty(typeDescription))
        {
          if (IsDirectory)
          {
            typeDescription = Labels.ErrorMessages.Folder();

            return typeDescription;
          }
          else
          {
            if (string.Compare(Path.GetExtension(Name), Labels.ErrorMessages.AppExtension(), StringComparison.InvariantCultureIgnoreCase) == 0)
            {
              return Labels.ErrorMessages.Folder();
            }

            typeDescription = GetAssociatedTypeDescription(Name);
          }
        }

        return typeDescription;
      }
      set { typeDescription = value; }
    }

    private string GetExtension()
    {
      return Path.GetExtension(Name);
    }

    /// <summary>
    /// Asks the shell by name only, through the attribute flags, so the file need not exist on disk
    /// and an FTP name works the same as a local one.
    /// </summary>
    private static string GetAssociatedTypeDescription(string fileName)
    {
      var shellFileInfo = default(ShellNative.ShellInfo.ShellFileInfo);

      // FILE_ATTRIBUTE_NORMAL, SHGFI_TYPENAME | SHGFI_USEFILEATTRIBUTES
      ShellNative.ShellInfo.SHGetFileInfo(fileName, 128u, ref shellFileInfo, (uint)Marshal.SizeOf(shellFileInfo), 1040u);

      return shellFileInfo.szTypeName;
    }
    
    public ImageSource Icon
    {
      get 
      {
        // Resolved once. An FTP directory gets the generic folder image without a path. A local
        // directory gets the image for its FullPath. Files are looked up by extension with caching
        // requested.
        if (icon == null)
        {
          if ((IsFtpItem == true) && (IsDirectory == true))
          {
            icon = IsDirectory == true
            ? ImageSourceExtractor.GetFolderImageSource()
            : ImageSourceExtractor.Instance.GetImageSourceForExtension(GetExtension(), true);          
          }
          else
          {
            icon = IsDirectory == true
            ? ImageSourceExtractor.GetFolderImageSource(FullPath)
            : ImageSourceExtractor.Instance.GetImageSourceForExtension(GetExtension(), true);          
          }
        }

        return icon; 
      }
      set { icon = value; }
    }

    public bool IsFtpItem
    {
      get { return _isFtpItem; }
      set { _isFtpItem = value; }
    }

    public double IconOpacity
    {
      get { return iconOpacity; }
      set 
      { 
        iconOpacity = value;
        OnPropertyChanged("IconOpacity");
      }
    }

    public bool IsHidden
    {
      get { return _isHidden; }
      set { _isHidden = value; }
    }

    public bool IsInEditMode
    {
      get { return isInEditMode; }
      set 
      { 
        isInEditMode = value;
        OnPropertyChanged("IsInEditMode");          
      }
    }

    public bool DisposeTextBoxEx
    {
      get { return disposeTextBoxEx; }
      set
      {
        disposeTextBoxEx = value;
        OnPropertyChanged("DisposeTextBoxEx");
      }
    }

    public string SystemSpecificModifiedTime
    {
      get { return _systemSpecificModifiedTime; }
      set { _systemSpecificModifiedTime = value; }
    }

    public bool IsNewFolder
    {
      get 
      { 
        return _isNewFolder; 
      }
      set 
      { 
        _isNewFolder = value;        
        OnPropertyChanged("IsNewFolder");
      }
    }

    public FileSystemItem(string name, string path, bool isDirectory, decimal size)
    {
      // A new Guid per instance, so two items built for the same path still carry different Guid
      // values.
      Guid = System.Guid.NewGuid().ToString();
      Size = size;
      IsDirectory = isDirectory;
      Name = name;
      FullPath = path;
    }

    public FileSystemItem(string name, string path, bool isDirectory, decimal size, Permissions permissions)
    {
      Guid = System.Guid.NewGuid().ToString();
      this.Permissions = permissions;
      Size = size;
      IsDirectory = isDirectory;
      Name = name;
      FullPath = path;
    }

    public FileSystemItem(string name, string path, bool isDirectory, decimal size, DateTime? modifiedTime, DateTime? creationTime, DateTime? lastAccessTime, bool isHidden)
    {
      Guid = System.Guid.NewGuid().ToString();
      LastAccessTime = lastAccessTime;
      CreationTime = creationTime;
      ModifiedTime = modifiedTime;
      Size = size;
      IsDirectory = isDirectory;
      Name = name;
      FullPath = path;
      IsHidden = isHidden;
    }

    public FileSystemItem(string name, string path, bool isDirectory, decimal size, DateTime? modifiedTime, DateTime? creationTime, DateTime? lastAccessTime, Permissions permissions)
    {
      Guid = System.Guid.NewGuid().ToString();
      this.Permissions = permissions;
      LastAccessTime = lastAccessTime;
      CreationTime = creationTime;
      ModifiedTime = modifiedTime;
      Size = size;
      IsDirectory = isDirectory;
      Name = name;
      FullPath = path;
    }

    /// <summary>
    /// Path.GetDirectoryName returns null for a root such as "C:\" and for a null path, so
    /// FolderPath can be null.
    /// </summary>
    private void SetFolderPath(string fullPath)
    {
      FolderPath = Path.GetDirectoryName(fullPath);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only records that disposal happened; repeated calls, or the finalizer after an explicit
    /// Dispose, do nothing further.
    /// </summary>
    void Dispose(bool disposing)
    {
      if (disposed)
        return;

      disposed = true;
    }

    #region IComparable<FileSystemItem> Members

    /// <summary>
    /// Sorts by name in descending ordinal order. For example, "a" against "b" gives a negative
    /// ordinal result, which the negation turns positive, so "a" sorts after "b". A null other
    /// throws inside the try and yields 0.
    /// </summary>
    public int CompareTo(FileSystemItem other)
    {
      try
      {
        return -1 * String.CompareOrdinal(Name, other.Name);
      }
      catch (Exception)
      {
        return 0;
      }
    }

    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises only when a handler is attached; the four notifying setters call this after storing
    /// the new value.
    /// </summary>
    private void OnPropertyChanged(String propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
