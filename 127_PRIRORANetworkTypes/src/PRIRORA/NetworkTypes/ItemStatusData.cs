using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>What a project item is: a plain item, an item holding indexed child items, or such a child.</summary>
    public enum ProjectItemType
    {
        File,
        PackageData,
        PackageOutsideScope,
    }

    /// <summary>How a project item's data stands against what was last saved.</summary>
    public enum ModificationStatus
    {
        None,
        New,
        Modified,
        Unsaved,
        DoesNotExist,
    }

    /// <summary>A client's report of one of its project items and whether it holds unsaved data.</summary>
    [DataContract, ProtoContract]
    public class ItemStatusData
    {
        [DataMember, ProtoMember(1)] public string ClientName { get; set; }
        [DataMember, ProtoMember(2)] public string ItemName { get; set; }
        [DataMember, ProtoMember(3)] public ProjectItemType ItemType { get; set; }
        [DataMember, ProtoMember(4)] public ModificationStatus ModStatus { get; set; }
    }
}
