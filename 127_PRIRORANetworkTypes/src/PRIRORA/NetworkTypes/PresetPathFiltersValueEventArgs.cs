using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The path presets' store and recall filters, one flag for each preset section: what the path presets filters
    /// (196) send their "PathPresetFilters" function and are shown by it.
    /// </summary>
    [DataContract, ProtoContract]
    public class PresetPathFiltersValueEventArgs : ValueEventArgs
    {
        public PresetPathFiltersValueEventArgs()
        {
        }

        public PresetPathFiltersValueEventArgs(Dictionary<PresetUISection, bool> storeFilters, Dictionary<PresetUISection, bool> recallFilters)
        {
            PresetPathStoreFilters = storeFilters;
            PresetPathRecallFilters = recallFilters;
        }

        [DataMember, ProtoMember(1)]
        public Dictionary<PresetUISection, bool> PresetPathStoreFilters { get; private set; }

        [DataMember, ProtoMember(2)]
        public Dictionary<PresetUISection, bool> PresetPathRecallFilters { get; private set; }
    }
}
