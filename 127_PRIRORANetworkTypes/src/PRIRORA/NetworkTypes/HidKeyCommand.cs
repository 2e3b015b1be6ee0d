using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>One key command sent to a HID keyboard; KeyCommandValueEventArgs carries a list of them.</summary>
    [DataContract, ProtoContract]
    public class HidKeyCommand
    {
        /// <summary>The modifier keys (shift, control...) held with the key.</summary>
        [DataMember, ProtoMember(1)]
        public HidKeyboardModifierKeys Modifiers { get; set; }

        /// <summary>The key pressed.</summary>
        [DataMember, ProtoMember(2)]
        public HidKeyboardKeyCode HidKeyCode { get; set; }

        /// <summary>Milliseconds to wait before this command is sent to the keyboard.</summary>
        [DataMember, ProtoMember(3)]
        public int MsDelayBefore { get; set; }
    }
}
