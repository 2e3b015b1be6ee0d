using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class CueValueEventArgs : ValueEventArgs
    {
        /// <summary>Set on a cue that navigation passes over unless SkipBypass is on.</summary>
        [DataMember, ProtoMember(1)] public bool Skip { get; set; }
    }

    /// <summary>The cumulative cue list since the last navigation command.</summary>
    [DataContract, ProtoContract]
    public class CueNavigatorValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public List<CueValueEventArgs> CueList { get; set; } = new List<CueValueEventArgs>();

        /// <summary>When set, cues marked Skip are not passed over.</summary>
        [DataMember, ProtoMember(2)] public bool SkipBypass { get; set; }
    }

    [DataContract, ProtoContract]
    public class BusFeedValueEventArgs : ValueEventArgs
    {
        public BusFeedValueEventArgs() { }

        public BusFeedValueEventArgs(BusFeedPoint busFeedValue)
        {
            BusFeedValue = busFeedValue;
        }

        [DataMember, ProtoMember(1)] public BusFeedPoint BusFeedValue { get; private set; }
    }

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
    }

    /// <summary>Sets a path's long name as typed, with its edit state.</summary>
    [DataContract, ProtoContract]
    public class LongNameSetValueEventArgs : ValueEventArgs
    {
        public LongNameSetValueEventArgs() { }

        public LongNameSetValueEventArgs(string longName, NameEditStatus editStatus)
        {
            LongName = longName;
            EditStatus = editStatus;
        }

        [DataMember, ProtoMember(1)] public string LongName { get; private set; }
        [DataMember, ProtoMember(2)] public NameEditStatus EditStatus { get; private set; }
    }
}
