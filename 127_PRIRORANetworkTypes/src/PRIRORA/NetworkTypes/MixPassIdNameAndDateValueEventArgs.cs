namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// The current mix pass: its name, which the status strip's mix pass display (167) shows.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MixPassIdNameAndDateValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public string MixPassName { get; set; }
    }
}
