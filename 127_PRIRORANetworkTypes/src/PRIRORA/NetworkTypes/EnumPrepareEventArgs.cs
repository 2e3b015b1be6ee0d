using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Prepare data of a parameter whose values are the entries of an enum.</summary>
    [DataContract]
    public abstract class EnumPrepareEventArgs : PrepareEventArgs
    {
    }

    [DataContract, ProtoContract]
    public class EnumPrepareEventArgs<TEnum> : EnumPrepareEventArgs where TEnum : struct
    {
        /// <summary>The entries a control may offer, in order; null means every entry of TEnum.</summary>
        [DataMember, ProtoMember(1)]
        public TEnum[] ValidEnumEntries { get; set; }
    }
}
