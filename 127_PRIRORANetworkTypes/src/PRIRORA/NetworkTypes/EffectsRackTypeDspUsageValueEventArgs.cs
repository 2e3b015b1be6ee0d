using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The DSP usage of every effects rack type (the effects screen's per-type usage display, 067
    /// PerEffectTypeDspUsageAssignerControl): one usage record per rack type.
    /// </summary>
    [DataContract, ProtoContract]
    public class EffectsRackTypeDspUsageValueEventArgs : ValueEventArgs
    {
        /// <summary>The DSP blocks and batches one rack type has allocated and uses.</summary>
        [DataContract, ProtoContract]
        public struct TypeDspUsageData
        {
            [DataMember, ProtoMember(1)] public EffectsRackType RackType { get; set; }
            /// <summary>Blocks allocated to the type, spare blocks included.</summary>
            [DataMember, ProtoMember(2)] public int NumDspBlocksAllocatedIncSpare { get; set; }
            [DataMember, ProtoMember(3)] public int NumDspBatchesAllocated { get; set; }
            [DataMember, ProtoMember(4)] public int NumInUseBlocks { get; set; }
            [DataMember, ProtoMember(5)] public int MaxInUseBlocks { get; set; }
            [DataMember, ProtoMember(6)] public int MaxDspBlocks { get; set; }
            /// <summary>Slots in one block.</summary>
            [DataMember, ProtoMember(7)] public int BlockSize { get; set; }
            [DataMember, ProtoMember(8)] public double PercentageDspUsedIncSpare { get; set; }
            /// <summary>The share of the latest batch that is spare.</summary>
            [DataMember, ProtoMember(9)] public double PercentageDspBatchSpare { get; set; }
        }

        [DataMember, ProtoMember(1)] public List<TypeDspUsageData> UsageData { get; set; } = new List<TypeDspUsageData>();

        /// <summary>The usage of a rack type; a type without a record gives the empty (default) usage.</summary>
        public TypeDspUsageData GetData(EffectsRackType rackType)
        {
            return UsageData.FirstOrDefault(data => data.RackType == rackType);
        }
    }
}
