/*
 * Marks a prepare step as needing scroll input, and adds no fields of its own.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class ScrollPrepareEventArgs : PrepareEventArgs, IRequiresScrollInput {
    }
}
