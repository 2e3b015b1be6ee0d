using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>
    /// Sets outputs of one GPIO port (by its routing id) to the given states, as the cue output
    /// actions' test buttons (196) do.
    /// </summary>
    [DataContract, ProtoContract]
    public class GpoSetStatesValueEventArgs : ValueEventArgs
    {
        public GpoSetStatesValueEventArgs()
        {
        }

        public GpoSetStatesValueEventArgs(int gpioPortUid, GpoCollection gpos)
        {
            GpioPortUid = gpioPortUid;
            Gpos = gpos;
        }

        [DataMember, ProtoMember(1)] public int GpioPortUid { get; set; }
        [DataMember, ProtoMember(2)] public GpoCollection Gpos { get; set; }
    }
}
