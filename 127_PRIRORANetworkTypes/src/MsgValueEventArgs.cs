/*
 * Wraps one MsgEventArgs as a value event; because MsgEventArgs declares its subclasses for both
 * serializers, the wrapped message keeps its concrete type when sent.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class MsgValueEventArgs : ValueEventArgs
    {
        public MsgValueEventArgs()
        {

        }

        public MsgValueEventArgs(MsgEventArgs msgValue)
        {
            MsgValue = msgValue;
        }

        [DataMember]
        [ProtoMember(1)]
        public MsgEventArgs MsgValue { get; private set; }
    }
}
