using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    /// <summary>
    /// Whether the channel view is anchored (locked) to a screen, and to which; the application view
    /// controller's anchor function (003) holds it as its value.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class ApplicationViewAnchorChannelViewValueEventArgs : ValueEventArgs
    {
        public ApplicationViewAnchorChannelViewValueEventArgs(bool isAnchored, ScreenID lockedToScreenId)
        {
            IsAnchored = isAnchored;
            LockedToScreenId = lockedToScreenId;
        }

        /// <summary>
        /// Needed for deserialisation.
        /// </summary>
        public ApplicationViewAnchorChannelViewValueEventArgs()
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public bool IsAnchored { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public ScreenID LockedToScreenId { get; private set; }

        public override string ToString()
        {
            return base.ToString() + $" Anchored={IsAnchored} LockedTo={LockedToScreenId}";
        }
    }
}
