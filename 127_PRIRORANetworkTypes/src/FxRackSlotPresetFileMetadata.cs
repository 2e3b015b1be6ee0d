/*
 * File metadata for saved effects-rack presets, adding counts of saved rack and slot presets.
 * protobuf-net stores a subclass's members apart from the base ones, so these numbers 1 and 2
 * don't clash with FileMetadata's.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class FxRackSlotPresetFileMetadata : FileMetadata {
        // ctors
        public FxRackSlotPresetFileMetadata() { }

        // props
        [DataMember, ProtoMember(1)]
        public int NumSavedRackPresets { get; set; }
        
        [DataMember, ProtoMember(2)]
        public int NumSavedSlotPresets { get; set; }
        
        // overrides
        public override string ToString() {
            return string.Format("{0} {1} {2}",
                                 base.ToString(),
                                 NumSavedRackPresets,
                                 NumSavedSlotPresets);
        }
    }
}
