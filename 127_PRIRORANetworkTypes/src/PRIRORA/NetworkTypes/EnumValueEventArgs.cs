using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class EnumValueEventArgs<TEnum> : ValueEventArgs where TEnum : struct
    {
        public EnumValueEventArgs() { }

        public EnumValueEventArgs(TEnum enumValue)
        {
            EnumValue = enumValue;
        }

        public EnumValueEventArgs(TEnum enumValue, short surfaceId)
            : this(enumValue)
        {
            SurfaceId = surfaceId;
        }

        [DataMember, ProtoMember(1)]
        public TEnum EnumValue { get; private set; }

        /// <summary>The name of the value, as the enum spells it.</summary>
        public string EnumValueName => EnumValue.ToString();

        public override bool Equals(object obj)
        {
            var other = obj as EnumValueEventArgs<TEnum>;
            return other != null && other.GetType() == GetType() && EqualityComparer<TEnum>.Default.Equals(EnumValue, other.EnumValue);
        }

        public override int GetHashCode()
        {
            return EnumValue.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString() + " " + EnumValue;
        }

        public override string ToDisplayString()
        {
            return EnumValue.ToString();
        }
    }
}
