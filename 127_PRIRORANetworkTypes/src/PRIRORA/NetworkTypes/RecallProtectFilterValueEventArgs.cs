namespace PRIRORA.NetworkTypes
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// A path's automation recall protect filter: for each section, whether automation recall leaves
    /// it alone. The path recall protect indicator (196) shows it.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RecallProtectFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private Dictionary<AutoSection, bool> m_recallProtectFilter;

        /// <summary>Used only by the serializers.</summary>
        private RecallProtectFilterValueEventArgs()
        {
            m_recallProtectFilter = new Dictionary<AutoSection, bool>();
        }

        public RecallProtectFilterValueEventArgs(Dictionary<AutoSection, bool> recallProtectFilter)
        {
            m_recallProtectFilter = recallProtectFilter;
        }

        public Dictionary<AutoSection, bool> RecallProtectFilter
        {
            get { return m_recallProtectFilter; }
        }
    }
}
