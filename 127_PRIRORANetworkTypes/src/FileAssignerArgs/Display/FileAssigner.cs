/*
 * Describes file system listings sent over the network. Each entry pairs a path with its
 * FileAttributes flags, and a list message carries many entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display
{
    [ProtoContract]
    [DataContract]
    public class FileSystemEntry
    {
        public FileSystemEntry(String path, FileAttributes attrs)
        {
            Path = path;
            Attrs = attrs;
        }

        public FileSystemEntry() {}

        [DataMember]
        [ProtoMember(1)]
        public String Path { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public FileAttributes Attrs { get; set; }

        public bool IsDirectory
        {
            get
            {
                // Tests only the Directory bit, so Directory | Hidden counts as a directory while
                // Archive alone does not.
                return (Attrs & FileAttributes.Directory) != 0;
            }
        }
    }

    [ProtoContract]
    [DataContract]
    public class FileSystemEntryListValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Keeps the caller's list itself, so later changes to that list show in Entries; a null
        /// argument leaves Entries null.
        /// </summary>
        public FileSystemEntryListValueEventArgs(List<FileSystemEntry> entries)
        {
            Entries = entries;
        }

        /// <summary>
        /// Starts with an empty list, so Entries is non-null for a message built this way.
        /// </summary>
        public FileSystemEntryListValueEventArgs()
        {
            Entries = new List<FileSystemEntry>();
        }

        [ProtoMember(1)]
        [DataMember]
        public List<FileSystemEntry> Entries { get; private set; }
    }
}
