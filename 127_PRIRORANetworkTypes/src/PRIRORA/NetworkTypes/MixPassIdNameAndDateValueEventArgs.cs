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

        /// <summary>The pass's id; null for no pass (the setup menu's mix pass pages, 151, read and sort by it).</summary>
        [DataMember]
        [ProtoMember(2)]
        public int? MixPassUid { get; set; }

        /// <summary>When the pass was made (the setup menu's mix pass list shows and sorts by it).</summary>
        [DataMember]
        [ProtoMember(3)]
        public System.DateTime MixPassCreationDateTime { get; set; }
    }
}
