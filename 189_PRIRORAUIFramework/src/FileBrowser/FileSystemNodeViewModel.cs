/*
 * Turns a DirItem into a set of display properties copied once in the constructor, plus two
 * highlight flags that can change later and notify bindings. The node remembers whether it is a
 * directory and keeps the DirItem for attribute queries. Equality covers path, attributes,
 * modification time text, metadata and both highlight flags, while the hash uses the path alone.
 * DoubleClickCommand falls back to a shared do-nothing command, so bindings always have something
 * to execute.
 */
using System;
using System.IO;
using System.Windows.Data;
using PRIRORA.NetworkTypes;
using Binding = System.Windows.Data.Binding;


namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Provides a view of a file or directory in the client app's internal file system.
    /// </summary>
    public class FileSystemNodeViewModel : ViewModel, IEquatable<FileSystemNodeViewModel>
    {
        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set
            {
                if(isHighlighted != value)
                {
                    isHighlighted = value;
                    OnPropertyChanged("IsHighlighted");
                }
            }
        }
        /// <summary>
        /// HighlightInhibited is never taken from the DirItem; it starts false and changes only
        /// through this setter.
        /// </summary>
        public bool HighlightInhibited
        {
            get { return highlightInhibited; }
            set
            {
                if(highlightInhibited != value)
                {
                    highlightInhibited = value;
                    OnPropertyChanged("HighlightInhibited");
                }
            }
        }
        private bool isHighlighted;
        private bool highlightInhibited;

        public System.Windows.Input.ICommand DoubleClickCommand
        {
            get { return m_doubleClickCommand ?? s_defaultCommand; }
            set { m_doubleClickCommand = value; }
        }
        /// <summary>
        /// One shared command instance serves every node, including derived classes, whose own
        /// command is unset; executing it does nothing.
        /// </summary>
        protected static readonly System.Windows.Input.ICommand s_defaultCommand =
            new AttachedCommandBehavior.SimpleCommand {ExecuteDelegate = DoNothing};

        private System.Windows.Input.ICommand m_doubleClickCommand;
        private readonly bool m_isDirectory;
        private readonly DirItem m_DirItem;
        private string m_Name;
        private string m_DisplayName;
        private string m_displayPath;
        private string m_Path;
        private string m_parentPath;
        private string m_rootPath;
        private string m_browseLimitPath;
        private string m_fileExtension;
        private string m_modificationTimeStr;
        private string m_sortableModificationTimeStr;
        private FsNodeMetadataViewModel m_metadata;

        /// <summary>
        /// The one-argument form builds a fresh metadata view model from the item's metadata before
        /// chaining to the full constructor.
        /// </summary>
        public FileSystemNodeViewModel(DirItem dirItem)
            : this(dirItem, new FsNodeMetadataViewModel(dirItem.ItemMetaData))
        {
        }

        /// <summary>
        /// Every display field is copied here and its setter is private, so a node reflects the
        /// DirItem as it was at construction; a changed item needs a new node.
        /// </summary>
        public FileSystemNodeViewModel(DirItem dirItem, FsNodeMetadataViewModel mdVm)
        {
            m_DirItem = dirItem;
            m_isDirectory = dirItem.IsDirectoryType;

            Metadata = mdVm;
            Path = m_DirItem.ItemFullPath;
            Name = m_DirItem.ItemName;
            DisplayName = m_DirItem.UIName;
            DisplayPath = m_DirItem.UIPath;
            FileExtension = m_DirItem.FileExtension;
            // Server-side highlighting seeds IsHighlighted; the setter raises a change event,
            // though no listener can be attached yet.
            IsHighlighted = m_DirItem.IsServerHighlighted;
            // The round-trip "o" format runs from the year down to fractions of a second, so
            // ordinal string order follows time order for values of the same kind, which lets
            // views sort on this text; ModificationTimeStr uses the current culture and is for
            // display.
            SortableModificationTimeStr = m_DirItem.ModificationTime.ToString( "o" );
            ModificationTimeStr = m_DirItem.ModificationTime.ToString();
            ParentPath = m_DirItem.ItemParent;
            BrowseLimitPath = m_DirItem.BrowseLimit;
            RootPath = m_DirItem.ItemRoot;
        }

        /// <summary>
        /// Leaves every field at its default, including the DirItem, so Attributes and IsReadOnly
        /// need a node built from a DirItem.
        /// </summary>
        public FileSystemNodeViewModel()
        {
        }

        public bool IsDir
        {
            get { return m_isDirectory; }
        }

        public bool IsFile
        {
            get { return !m_isDirectory; }
        }

        public bool IsReadOnly
        {
            // Directories always report false here, even when their attributes carry the read-only
            // flag.
            get { return IsFile && m_DirItem.Attributes.HasFlag( FileAttributes.ReadOnly ); }
        }

        public FileAttributes Attributes
        {
            get { return m_DirItem.Attributes; }
        }

        public string Name
        {
            get { return m_Name; }
            private set { m_Name = value; }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            private set { m_DisplayName = value; }
        }

        public string DisplayPath
        {
            get { return m_displayPath; }
            private set { m_displayPath = value; }
        }

        public string Path
        {
            get { return m_Path; }
            private set { m_Path = value; }
        }

        public string ParentPath
        {
            get { return m_parentPath; }
            private set { m_parentPath = value; }
        }

        public string RootPath
        {
            get { return m_rootPath; }
            private set { m_rootPath = value; }
        }

        public string BrowseLimitPath
        {
            get { return m_browseLimitPath; }
            private set { m_browseLimitPath = value; }
        }

        public string FileExtension
        {
            get { return m_fileExtension; }
            private set { m_fileExtension = value; }
        }

        public string ModificationTimeStr
        {
            get { return m_modificationTimeStr; }
            private set { m_modificationTimeStr = value; }
        }

        public string SortableModificationTimeStr
        {
            get { return m_sortableModificationTimeStr; }
            private set { m_sortableModificationTimeStr = value; }
        }

        public FsNodeMetadataViewModel Metadata
        {
            get { return m_metadata; }
            private set { m_metadata = value; }
        }

        private static void DoNothing( object parameter )
        {
        }

        #region Compare Functions

        public override bool Equals( object other )
        {
            return Equals( other as FileSystemNodeViewModel );
        }

        /// <summary>
        /// Highlight flags count toward equality, so the same file before and after a highlight
        /// change compares unequal; Metadata must be non-null on this node because its Equals is
        /// called directly.
        /// </summary>
        public bool Equals( FileSystemNodeViewModel other )
        {
            if( other == null )
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (Path != other.Path
                || Attributes != other.Attributes
                || !ModificationTimeStr.Equals(other.ModificationTimeStr)
                || !Metadata.Equals(other.Metadata)
                || !HighlightInhibited.Equals(other.HighlightInhibited)
                || !IsHighlighted.Equals(other.IsHighlighted))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Hashing only Path stays consistent with Equals because equal nodes share a path, and the
        /// hash stays stable while the highlight flags change.
        /// </summary>
        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        #endregion

        public override string ToString()
        {
            return string.Format( "Path={0}, DisplayName={1} RO={2}", Path, DisplayName, Attributes.HasFlag( FileAttributes.ReadOnly ) );
        }
    }
}
