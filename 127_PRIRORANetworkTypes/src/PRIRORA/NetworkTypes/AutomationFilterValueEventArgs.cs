using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    // The edits the automation filter view models (196) send: which regulars of which sections are
    // stored and recalled by a scene, the global store and recall filter, and crossfade settings.

    /// <summary>
    /// One cell of a filter: a section of a regular of a regularity. A null regular stands for
    /// every regular of the regularity.
    /// </summary>
    [DataContract, ProtoContract]
    public class FilterUpdateItem
    {
        public FilterUpdateItem()
        {
        }

        public FilterUpdateItem(int? regular, AssignerRegularity regularity, AutoSection section)
        {
            Regular = regular;
            Regularity = regularity;
            Section = section;
        }

        [DataMember, ProtoMember(1)] public int? Regular { get; set; }
        [DataMember, ProtoMember(2)] public AssignerRegularity Regularity { get; set; }
        [DataMember, ProtoMember(3)] public AutoSection Section { get; set; }
    }

    /// <summary>
    /// Cells of a scene's store filter set on (true), off (false) or toggled (null), applied as the
    /// update mode says (to this scene, its group, or all scenes).
    /// </summary>
    [DataContract, ProtoContract]
    public class SetSceneStoreValueEventArgs : SetSceneFilterValueEventArgs
    {
        public SetSceneStoreValueEventArgs()
        {
        }

        public SetSceneStoreValueEventArgs(FilterUpdateMode updateMode, List<FilterUpdateItem> items, bool? editState)
        {
            UpdateMode = updateMode;
            Items = items;
            EditState = editState;
        }

        public SetSceneStoreValueEventArgs(FilterUpdateMode updateMode, int? regular, AssignerRegularity regularity, AutoSection section, bool? editState)
            : this(updateMode, new List<FilterUpdateItem> { new FilterUpdateItem(regular, regularity, section) }, editState)
        {
        }

        [DataMember, ProtoMember(1)] public FilterUpdateMode UpdateMode { get; set; }
        [DataMember, ProtoMember(2)] public List<FilterUpdateItem> Items { get; set; } = new List<FilterUpdateItem>();
        [DataMember, ProtoMember(3)] public bool? EditState { get; set; }
    }

    /// <summary>The recall-filter twin of <see cref="SetSceneStoreValueEventArgs"/>.</summary>
    [DataContract, ProtoContract]
    public class SetSceneRecallValueEventArgs : SetSceneFilterValueEventArgs
    {
        public SetSceneRecallValueEventArgs()
        {
        }

        public SetSceneRecallValueEventArgs(FilterUpdateMode updateMode, List<FilterUpdateItem> items, bool? editState)
        {
            UpdateMode = updateMode;
            Items = items;
            EditState = editState;
        }

        public SetSceneRecallValueEventArgs(FilterUpdateMode updateMode, int? regular, AssignerRegularity regularity, AutoSection section, bool? editState)
            : this(updateMode, new List<FilterUpdateItem> { new FilterUpdateItem(regular, regularity, section) }, editState)
        {
        }

        [DataMember, ProtoMember(1)] public FilterUpdateMode UpdateMode { get; set; }
        [DataMember, ProtoMember(2)] public List<FilterUpdateItem> Items { get; set; } = new List<FilterUpdateItem>();
        [DataMember, ProtoMember(3)] public bool? EditState { get; set; }
    }

    /// <summary>The global store and recall filters: per regularity, which sections are on.</summary>
    [DataContract, ProtoContract]
    public class SnapshotFilterValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> Store { get; set; } = new Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>>();
        [DataMember, ProtoMember(2)] public Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> Recall { get; set; } = new Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>>();
    }

    /// <summary>Sets whether a section of a regularity is in the global store filter.</summary>
    [DataContract, ProtoContract]
    public class SetGlobalStoreValueEventArgs : ValueEventArgs
    {
        public SetGlobalStoreValueEventArgs()
        {
        }

        public SetGlobalStoreValueEventArgs(AssignerRegularity regularity, AutoSection section, bool store)
        {
            Regularity = regularity;
            Section = section;
            Store = store;
        }

        [DataMember, ProtoMember(1)] public AssignerRegularity Regularity { get; set; }
        [DataMember, ProtoMember(2)] public AutoSection Section { get; set; }
        [DataMember, ProtoMember(3)] public bool Store { get; set; }
    }

    /// <summary>Sets whether a section of a regularity is in the global recall filter.</summary>
    [DataContract, ProtoContract]
    public class SetGlobalRecallValueEventArgs : ValueEventArgs
    {
        public SetGlobalRecallValueEventArgs()
        {
        }

        public SetGlobalRecallValueEventArgs(AssignerRegularity regularity, AutoSection section, bool recall)
        {
            Regularity = regularity;
            Section = section;
            Recall = recall;
        }

        [DataMember, ProtoMember(1)] public AssignerRegularity Regularity { get; set; }
        [DataMember, ProtoMember(2)] public AutoSection Section { get; set; }
        [DataMember, ProtoMember(3)] public bool Recall { get; set; }
    }

    /// <summary>Sets the crossfade settings of one cell of the crossfade filter.</summary>
    [DataContract, ProtoContract]
    public class SetCrossfadeFilterValueEventArgs : ValueEventArgs
    {
        public SetCrossfadeFilterValueEventArgs()
        {
        }

        public SetCrossfadeFilterValueEventArgs(FilterUpdateItem item, CrossfadeSettings settings, FilterUpdateMode updateMode)
        {
            Item = item;
            Settings = settings;
            UpdateMode = updateMode;
        }

        [DataMember, ProtoMember(1)] public FilterUpdateItem Item { get; set; }
        [DataMember, ProtoMember(2)] public CrossfadeSettings Settings { get; set; }
        [DataMember, ProtoMember(3)] public FilterUpdateMode UpdateMode { get; set; }
    }
}
