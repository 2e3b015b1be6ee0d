/*
 * Represents a subject identified by a network address. The constructor takes the base IOStyle
 * from the address. Equality and hashing look only at Address.
 */
using System;
using ProtoBuf;
using PRIRORA.IONet;
using System.Runtime.Serialization;

namespace PRIRORA.Routing.Remote
{
    [ProtoContract, DataContract]
    public class AddressedSubject : Subject, IEquatable<AddressedSubject>
    {
        public AddressedSubject(Address address) 
            : base(address.IOStyle)
        {
            Address = address;
        }

        /// <summary>
        /// Parameterless constructor for the serializers: IOStyle starts at default(IoStyle) and
        /// Address stays unset until deserialization assigns it.
        /// </summary>
        protected AddressedSubject() 
            : base(default(NetworkTypes.RoutingAssignerArgs.IoStyle))
        {
            
        }

        [DataMember, ProtoMember(1)]
        public Address Address { get; private set; }
        
        public override string ToString() { return string.Format("Subject: " + Address.ToString()); }

        public override bool Equals(object obj) { return Equals(obj as AddressedSubject); }

        public override int GetHashCode() { return Address.GetHashCode(); }

        public bool Equals(AddressedSubject other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Address == other.Address;
        }

        /// <summary>
        /// Shallow copy: the clone holds the same Address value or reference as this instance.
        /// </summary>
        public override object DeepClone() { return MemberwiseClone(); }
    }
}
