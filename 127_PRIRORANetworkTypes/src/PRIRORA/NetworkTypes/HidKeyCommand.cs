using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>One key command sent to a HID keyboard; KeyCommandValueEventArgs carries a list of them.</summary>
    [DataContract, ProtoContract]
    public class HidKeyCommand
    {
    }
}
