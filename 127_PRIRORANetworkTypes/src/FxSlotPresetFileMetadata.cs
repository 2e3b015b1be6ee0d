/*
 * File metadata for a saved effects slot preset, adding the rack slot type it was saved for;
 * ToString appends that type to the base text.
 */
using System.Runtime.Serialization;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class FxSlotPresetFileMetadata : FileMetadata {
        // ctors
        public FxSlotPresetFileMetadata() { }


        // props
        [DataMember, ProtoMember(1)]
        public EffectsRackType SavedEffectsRackSlotType { get; set; }


        // overrides
        public override string ToString() {
            return base.ToString() + " " + SavedEffectsRackSlotType;
        }
    }
}
