using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Prepare data of a parameter whose values are the entries of an enum.</summary>
    [DataContract]
    public abstract class EnumPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>The enum whose entries the values are.</summary>
        public abstract Type EnumType { get; }

        /// <summary>The value message type of the enum (EnumValueEventArgs&lt;TEnum&gt;).</summary>
        public abstract Type EnumValueEventArgsType { get; }

        /// <summary>The names of the entries a control may offer, in order.</summary>
        public abstract IEnumerable<string> ValidEnumEntryNames { get; }
    }

    [DataContract, ProtoContract]
    public class EnumPrepareEventArgs<TEnum> : EnumPrepareEventArgs where TEnum : struct
    {
        /// <summary>The entries a control may offer, in order; null means every entry of TEnum.</summary>
        [DataMember, ProtoMember(1)]
        public TEnum[] ValidEnumEntries { get; set; }

        public override Type EnumType => typeof(TEnum);

        public override Type EnumValueEventArgsType => typeof(EnumValueEventArgs<TEnum>);

        public override IEnumerable<string> ValidEnumEntryNames =>
            (ValidEnumEntries ?? (TEnum[])Enum.GetValues(typeof(TEnum))).Select(entry => entry.ToString());
    }
}
