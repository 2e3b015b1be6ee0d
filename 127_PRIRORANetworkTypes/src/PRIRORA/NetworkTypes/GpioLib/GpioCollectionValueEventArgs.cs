using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>
    /// A set of GPIO states carried as an assigner value (109 KvmCard's GPI inputs sent to the
    /// server and GPO outputs received from it; 110 KvmCardProxy).
    /// </summary>
    [DataContract, ProtoContract]
    public class GpioCollectionValueEventArgs : ValueEventArgs
    {
        public GpioCollectionValueEventArgs()
        {
        }

        public GpioCollectionValueEventArgs(GpioCollection gpioCollection)
        {
            GpioCollection = gpioCollection;
        }

        [DataMember, ProtoMember(1)]
        public GpioCollection GpioCollection { get; private set; }
    }
}
