using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Data type transferred between client and proxy threads
    /// Contains a project item name and its file name
    /// </summary>
    [ProtoContract, DataContract]
    [ProtoInclude(201, typeof(BinaryProjectItemData))]
    public class ProjectItemFileData : WorkElementData            // project lib data class for DevTest only
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProjectItemFsData", SourceLevels.Error);

        protected const string FileExtension = ".dat";                  // client file extension 
        
        /// <summary>
        /// Carried in protobuf field 1; the numbers 1 to 3 in this class are part of the wire
        /// format and must not be reused or renumbered.
        /// </summary>
        private string m_itemName;                                      // from client ProjectItem:       Project Item Name 
        [ProtoMember(1), DataMember]
        public string ItemName { get { return m_itemName; } set { m_itemName = value; } }

        private string m_itemFileName;                                  // from client ProjectItem:       Project Item binary data file name 
        [ProtoMember(2), DataMember]
        public string ItemFileName { get { return m_itemFileName; } set { m_itemFileName = value; } }

        // next fields from client that owns the workRequest 
        private string m_clientTagName;                                 // from client tag: name
        [ProtoMember(3), DataMember]
        public string ClientTagName { get { return m_clientTagName; } set { m_clientTagName = value; } }

        public string GetFullPath( string rootDir )
        {
            // Path is rootDir, then the client tag folder, then ItemFileName plus ".dat". For
            // example "C:\root", "Desk1", "mix" gives "C:\root\Desk1\mix.dat". A null
            // ClientTagName or ItemFileName makes Path.Combine throw.
            return Path.Combine(rootDir, ClientTagName, ItemFileName + FileExtension);
        }

        public bool ExistsInFileSystem( string pathRoot )
        {
            return File.Exists( GetFullPath(pathRoot) );
        }

        /// <summary>
        /// Returns false when there is no file to delete, so callers can tell a missing file from a
        /// deleted one. The existence check and the delete are separate steps, so the file can
        /// still vanish between them.
        /// </summary>
        public bool DeleteInFileSystem( string pathRoot )
        {
            string filename = GetFullPath(pathRoot);
            if (File.Exists(filename))
            {
                File.Delete(filename);
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Data type transferred between client and proxy threads
    /// Contains list of project item names from client
    /// </summary>
    [ProtoContract, DataContract]
    public class ProjectItemsNameData : WorkElementData
    {
        private List<string> m_projectItemNames;
        [ProtoMember(1), DataMember]
        public List<string> ProjectItemNames { get { return m_projectItemNames; } set { m_projectItemNames = value; } }

        /// <summary>
        /// A null list prints as "null", which keeps it apart from an empty list; an empty list
        /// prints as an empty string.
        /// </summary>
        public override string ToString()
        {
            if (ProjectItemNames == null)
            {
                return "null";
            }
            return string.Join(",", ProjectItemNames);
        }


    }

    /// <summary>
    /// Data type transferred between client and proxy threads
    /// Contains project item names from client being saved and their save status
    /// </summary>
    [ProtoContract, DataContract]
    public class ProjectItemStatusData : WorkElementData             // project lib data class for DevTest.  Data returned to PRIRORA Project
    {
        [ProtoMember(1), DataMember]
        public string ClientName { get; set; }

        /// <summary>
        /// The setters are private, so a value is set only by the constructor or by
        /// deserialization.
        /// </summary>
        [ProtoMember(2), DataMember]
        public string ItemName { get; private set; }

        [ProtoMember(3), DataMember]
        public ProjectItemType ItemType { get; private set; }

        [ProtoMember(4), DataMember]
        public ModificationStatus ModStatus { get; private set; }

        /// <summary>
        /// All four values are fixed here; only ClientName can be changed later.
        /// </summary>
        public ProjectItemStatusData( string clientName, string itemName, ProjectItemType type, ModificationStatus status ) 
        {
            ClientName = clientName;
            ItemName = itemName;
            ModStatus = status;
            ItemType = type;
        }

        /// <summary>
        /// The serializer needs a parameterless constructor to build the object before filling in
        /// its fields.
        /// </summary>
        private ProjectItemStatusData() {}      // needed for protobuf serialization
        
        public override string ToString()
        {
            return ClientName + " : " + ItemName + " => " + ModStatus.ToString();
        }
    }

    /// <summary>
    /// abstract data type transferred between client and proxy threads
    /// </summary>
    [ProtoContract, DataContract]
    [KnownType(typeof(ProjectItemStatusData))]
    [ProtoInclude(200, typeof(WorkElementStringData))]
    [KnownType(typeof(ProjectItemFileData))]
    [KnownType(typeof(LegacyProjectItemData))]
    [KnownType(typeof(SaveableBinaryItemData))]
    [ProtoInclude(204, typeof(LegacyProjectItemData))]
    [ProtoInclude(205, typeof(ProjectItemsNameData))]
    [KnownType(typeof(ProjectItemsNameData))]
    [KnownType(typeof(LoadableBinaryItemData))]
    [KnownType(typeof(WorkElementStringData))]
    [KnownType(typeof(BinaryProjectItemData))]
    [ProtoInclude(206, typeof(ProjectItemStatusData))]
    [ProtoInclude(207, typeof(ProjectItemFileData))]
    public abstract class WorkElementData
    {
    }

    /// <summary>
    /// Data type transferred between client and proxy threads
    /// Contains a single string from client for client save of single project item
    /// </summary>
    [ProtoContract, DataContract]
    public class WorkElementStringData : WorkElementData
    {
        private string m_stringData;
        [ProtoMember(1), DataMember]
        public string StringData { get { return m_stringData; } set { m_stringData = value; } }
        public override string ToString()
        {
            return StringData;
        }
    }
}
