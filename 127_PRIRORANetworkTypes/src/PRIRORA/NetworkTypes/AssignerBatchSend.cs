using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One batch of elements sent in a single call between an assigner client and the assigner
    /// service, in either direction.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AssignerBatchSend
    {
        public AssignerBatchSend()
        {
            Batch = new List<AssignerBatchElem>();
        }

        public AssignerBatchSend(List<AssignerBatchElem> batch)
        {
            Batch = batch;
        }

        [DataMember]
        [ProtoMember(1)]
        public List<AssignerBatchElem> Batch { get; set; }
    }
}
