/*
 * Wraps a FileMetadata object for binding, passes its fields through as properties, and adds two
 * separately set strings: a summary and a full-information text. Update replaces the wrapped
 * object and notifies the pass-through properties; the two extra strings are set and notified on
 * their own. Equality compares the wrapped metadata and the full information.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    // Wraps a tree node metadata (FileMetadata) with its own meta data!
    //
    public class FsNodeMetadataViewModel : ViewModel
    {
        private FileMetadata metadata;
        private string fullInformation;
        private string summary;

        public FsNodeMetadataViewModel(FileMetadata metadata)
        {
            Update(metadata);
        }

        /// <summary>
        /// Starts from an empty FileMetadata so that the pass-through getters have an object to
        /// read.
        /// </summary>
        public FsNodeMetadataViewModel()
        {
            Update(new FileMetadata());
        }

        public FileMetadata OriginalMetadata
        {
            get { return metadata; }
        }

        public string FileDisplayName
        {
            get { return metadata.DisplayName; }
        }

        public string SystemInfo
        {
            get { return metadata.SystemInfo; }
        }

        public string LastSavedTimeStr
        {
            get { return metadata.ModTime; }
        }

        public string Notes
        {
            get { return metadata.Notes; }
            // Writes into the wrapped metadata object itself, so any other holder of the same
            // instance sees the new notes.
            set
            {
                metadata.Notes = value;
                OnPropertyChanged("Notes");
            }
        }

        public string Summary
        {
            get
            {
                return summary;
            }
        }

        public string FullInformation
        {
            get
            {
                return fullInformation;
            }
        }

        public bool IsSystemTemplate
        {
            get
            {
                return metadata.IsSystemTemplateItem;
            }
        }

        public bool IsPathPresetMetaData
        {
            get
            {
                return (OriginalMetadata is PathPresetFileMetadata);
            }
        }

        /// <summary>
        /// Summary, FullInformation and IsPathPresetMetaData are not notified here, and the two
        /// text values keep their old content after the metadata is replaced.
        /// </summary>
        public void Update(FileMetadata metadata)
        {
            this.metadata = metadata;

            OnPropertyChanged("SystemInfo");
            OnPropertyChanged("Notes");
            OnPropertyChanged("LastSavedTimeStr");
            OnPropertyChanged("FileDisplayName");
            OnPropertyChanged("IsSystemTemplate");
        }

        public void SetFileSummary(string info)
        {
            summary = info;

            OnPropertyChanged("Summary");
        }

        public void SetFileInformation(string info)
        {
            fullInformation = info;

            OnPropertyChanged("FullInformation");
        }

        /// <summary>
        /// Requires exactly the same runtime type, so an instance of a derived class never equals
        /// an instance of this class.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((FsNodeMetadataViewModel)obj);
        }

        public bool Equals(FsNodeMetadataViewModel other)
        {
            if (ReferenceEquals(null, other)) return false;
            // Summary takes no part in equality.
            return metadata.Equals(other.metadata) && string.Equals(fullInformation, other.fullInformation);
        }

        public override int GetHashCode()
        {
            // Computed from the display name alone.
            return FileDisplayName.GetHashCode();
        }

        public override string ToString()
        {
            return "name=" + FileDisplayName + " info=" + SystemInfo + " time=" + LastSavedTimeStr;
        }
    }
}
