using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>The device classifications a server supports.</summary>
    [DataContract, ProtoContract]
    public class ClassificationsValueEventArgs : ValueEventArgs
    {
        public ClassificationsValueEventArgs() { }

        public ClassificationsValueEventArgs(Classification[] classifications)
        {
            Classifications = classifications;
        }

        /// <summary>One classification (a device's own).</summary>
        public ClassificationsValueEventArgs(Classification classification)
            : this(new[] { classification })
        {
        }

        [DataMember, ProtoMember(1)] public Classification[] Classifications { get; set; }

        public override string ToDisplayString()
        {
            return string.Join(", ", (object[])Classifications ?? new object[0]);
        }
    }
}
