/*
 * Reports the state of a progress update as a value event: whether it is running, a message, a
 * percentage and an optional failure flag. Its properties have public setters, so a holder can
 * change an instance in place. HasFailed stays null unless a caller supplies it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class ProgressPopupValueEventArgs : ValueEventArgs
    {
        public ProgressPopupValueEventArgs(bool updateInProgress, string message, int percentageProgress, bool? hasFailed=null)
        {
            UpdateInProgress = updateInProgress;
            Message = message;
            PercentageProgress = percentageProgress;
            HasFailed = hasFailed;
        }

        public ProgressPopupValueEventArgs() { }

        [DataMember]
        [ProtoMember(1)]
        public bool UpdateInProgress { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string Message { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public int PercentageProgress { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public bool? HasFailed { get; set; }

    }
}
