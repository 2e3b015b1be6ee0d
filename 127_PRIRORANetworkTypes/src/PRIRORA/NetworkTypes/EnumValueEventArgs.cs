using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>An enum value of any enum type, as callers that do not know the type read and build it.</summary>
    [DataContract]
    public abstract class EnumValueEventArgs : ValueEventArgs
    {
        public abstract int EnumValueAsInt { get; }

        public abstract string EnumValueName { get; }

        /// <summary>A value of the EnumValueEventArgs&lt;TEnum&gt; type given, from the entry's number.</summary>
        public static EnumValueEventArgs BuildEnumValueEventArgs(Type enumValueEventArgsType, int enumValue)
        {
            Type enumType = enumValueEventArgsType.GetGenericArguments()[0];
            return (EnumValueEventArgs)Activator.CreateInstance(enumValueEventArgsType, Enum.ToObject(enumType, enumValue));
        }

        /// <summary>A value of the EnumValueEventArgs&lt;TEnum&gt; type given, from the entry's name.</summary>
        public static EnumValueEventArgs BuildEnumValueEventArgs(Type enumValueEventArgsType, string enumValueName)
        {
            Type enumType = enumValueEventArgsType.GetGenericArguments()[0];
            return (EnumValueEventArgs)Activator.CreateInstance(enumValueEventArgsType, Enum.Parse(enumType, enumValueName));
        }
    }

    [DataContract, ProtoContract]
    public class EnumValueEventArgs<TEnum> : EnumValueEventArgs where TEnum : struct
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
        public override string EnumValueName => EnumValue.ToString();

        public override int EnumValueAsInt => Convert.ToInt32(EnumValue);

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
