/*
 * Result of a subnet check, holding whether the subnet clashes and an error text, and compared by
 * value.
 */
using ProtoBuf;
using System.Runtime.Serialization;


namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    [DataContract]
    public class SubnetValidationValueEventArgs : ValueEventArgs
    {
        public SubnetValidationValueEventArgs()
        {
            SubnetIsClashing = false;
            SubnetClashErrorStr = string.Empty;
        }

        [ProtoMember(1)]
        [DataMember]
        public bool SubnetIsClashing { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string SubnetClashErrorStr { get; set; }

        public bool Equals(SubnetValidationValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            // Requires an exact type match, so a derived instance never equals an instance of this
            // type.
            if (other.GetType() != GetType())
            {
                return false;
            }

            return Equals(SubnetIsClashing, other.SubnetIsClashing)
                   && Equals(SubnetClashErrorStr, other.SubnetClashErrorStr);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }
            return Equals(obj as SubnetValidationValueEventArgs);
        }

        public override int GetHashCode()
        {
            // false hashes to 0, so every non-clashing instance gets hash 0 whatever its text;
            // SubnetClashErrorStr must be non-null here.
            return
                SubnetIsClashing.GetHashCode() * SubnetClashErrorStr.GetHashCode();
        }

        public override string ToString()
        {
            // Prints the flag and then the text, for example True followed by the error message.
            return string.Format("{0} {1}", SubnetIsClashing, SubnetClashErrorStr);
        }
    }
}
