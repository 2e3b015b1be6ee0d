using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Enum prepare data that also names entries in its own words, shown instead of the
    /// entries' own names.</summary>
    [DataContract, ProtoContract]
    public class CustomEntryNamesEnumPrepareEventArgs<TEnum> : EnumPrepareEventArgs<TEnum> where TEnum : struct
    {
        /// <summary>Null when no entry has a name of its own.</summary>
        [DataMember, ProtoMember(1)]
        public Dictionary<TEnum, string> CustomEntryNames { get; private set; }

        public void SetCustomEntryNames(Dictionary<TEnum, string> customEntryNames)
        {
            CustomEntryNames = customEntryNames;
        }
    }
}
