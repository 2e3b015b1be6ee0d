using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class EffectsRackDspUsageValueEventArgs : ValueEventArgs
    {
        public EffectsRackDspUsageValueEventArgs() { }

        public EffectsRackDspUsageValueEventArgs(double percentageDspUsed)
        {
            PercentageDspUsed = percentageDspUsed;
        }

        /// <summary>Share of the rack's DSP in use, 0 to 100.</summary>
        [DataMember, ProtoMember(1)] public double PercentageDspUsed { get; private set; }

        /// <summary>The spare share of the rack's latest batch, and the share the slots use (067
        /// RackDspUsageAssignerControlViewModel), 0 to 100.</summary>
        [DataMember, ProtoMember(2)] public double PercentageDspBatchSpare { get; set; }
        [DataMember, ProtoMember(3)] public double PercentageDspUsedBySlots { get; set; }
    }
}
