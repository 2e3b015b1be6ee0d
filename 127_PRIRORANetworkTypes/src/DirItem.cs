/*
 * Snapshot of a file or directory for the navigation views, filled from a DirectoryInfo or
 * FileInfo and serializable for transfer. Both constructors set ItemRoot and ItemParent first and
 * then call Init. Init copies the remaining file-system values and relies on ItemRoot already
 * being set, because BrowseLimit starts out as the root. UpdateBrowseLimit can later narrow that
 * limit and rebuild UIPath from it.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// Encapsulate a system directory item for the various navigation pieces to share
    /// </summary>
    [DataContract, ProtoContract]
	public class DirItem
	{
		//ctors
		public DirItem(DirectoryInfo d)
		{
			var root = d.Root;
			ItemRoot = root.FullName;

			var parent = d.Parent;
			// A drive root has no parent, so the root itself stands in as the parent.
			ItemParent = parent == null ? ItemRoot : parent.FullName;

			Init( d );
		}

		public DirItem(FileInfo f)
		{
			var fi = f.Directory;
			// When the file has no directory, its own full path fills both root and parent.
			ItemRoot = fi == null ? f.FullName : fi.Root.FullName;
			ItemParent = fi == null ? f.FullName : fi.FullName;

			Init( f );
		}

		public DirItem() {}

		/// <summary>
		/// Copies the shared values from the file-system entry. UIName, UIDriveName and
		/// FileExtension are not set here and stay null until assigned, and ItemMetaData starts as
		/// an empty FileMetadata.
		/// </summary>
		void Init( FileSystemInfo fsInfo )
		{
			Attributes = fsInfo.Attributes;
			ItemName = fsInfo.Name;
			ItemNameWithoutExtension = Path.GetFileNameWithoutExtension( fsInfo.FullName );
            ItemFullPath = fsInfo.FullName;

            UIPath = fsInfo.FullName;
	  		ModificationTime = fsInfo.LastWriteTime;
	        BrowseLimit = ItemRoot;
            ItemMetaData = new FileMetadata();
        }
		
		
        // public props
        [DataMember, ProtoMember(1)]
		public FileAttributes Attributes { get; set; }

		
		[DataMember, ProtoMember(2)]
		public string ItemName { get; set; }

		[DataMember, ProtoMember(3)]
		public string ItemNameWithoutExtension { get; set; }

		
		[DataMember, ProtoMember(4)]
		public string UIName { get; set; }

		
		[DataMember, ProtoMember(5)]
		public string ItemFullPath { get; set; }

		
		[DataMember, ProtoMember(6)]
		public string UIPath { get; set; }
    
		
		[DataMember, ProtoMember(7)]
		public string UIDriveName { get; set; }

		
		[DataMember, ProtoMember(8)]
		public string ItemRoot { get; set; }

		
		[DataMember, ProtoMember(9)]
		public string ItemParent { get; set; }


		/// <summary>
		/// Forwards to ItemMetaData, so on an instance made by the parameterless constructor it
		/// throws NullReferenceException unless ItemMetaData has been set or deserialized.
		/// </summary>
		public string ItemNotes { get => ItemMetaData.Notes; set => ItemMetaData.Notes = value; }


		[DataMember, ProtoMember(11)]
		public FileMetadata ItemMetaData { get; set; }

		
		[DataMember, ProtoMember(12)]
		public string BrowseLimit { get; private set; }
        
		
		[DataMember, ProtoMember(13)]
	    public DateTime ModificationTime { get; set; }
	        
		
		[DataMember, ProtoMember(14)]
	    public string FileExtension { get; set; }

		
		[DataMember, ProtoMember(15)]
        public bool IsServerHighlighted { get; set; }
        
		
		/// <summary>
		/// Tests the Directory flag bit within the attribute mask.
		/// </summary>
		public bool IsDirectoryType { get { return (Attributes & FileAttributes.Directory) > 0; } }

        // public methods
        public void UpdateBrowseLimit(string limit)
        {
            try {
                BrowseLimit = limit;
                // Keeps the part of the path from the limit's last backslash onward, placed behind
                // the drive name. For example, the limit "C:\Data\Projects" has its last '\' at
                // index 7, so "C:\Data\Projects\a.csv" gives UIDriveName + "\Projects\a.csv". A
                // limit without a backslash gives index -1, and Substring then throws
                // ArgumentOutOfRangeException; it does the same when the index lies past the end
                // of ItemFullPath.
                UIPath = UIDriveName + ItemFullPath.Substring(BrowseLimit.LastIndexOf('\\'));
            }
            catch (ArgumentOutOfRangeException) {
                // BrowseLimit keeps the new value even when this fallback shows the full path.
                UIPath = ItemFullPath;
            }
        }


        // overrides
        public override string ToString()
        {
            return string.Format("path={0} name={1} root={2} isdir={3} parent={4} UIpath={5}",
                                 ItemFullPath,
                                 ItemName,
                                 ItemRoot,
                                 IsDirectoryType,
                                 ItemParent,
                                 UIPath);
        }
	}
}
