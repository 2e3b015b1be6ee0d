using ProtoBuf;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    [ProtoContract]
    [DataContract]
    public class ApplicationViewDisplayValueEventArgs : ApplicationViewValueEventArgs
    {
        /// <summary>
        /// Full form used to publish a view's state; every value is taken from the caller.
        /// </summary>
        public ApplicationViewDisplayValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, bool alive, bool isAvailable, ScreenID screenId, ScreenID channelViewLockedId, bool isVisible)
            :base(appUniqueId, name, screenId, alive)
        {
            IsAvailable = isAvailable;
            ChannelViewLockedToScreenId = channelViewLockedId;
            IsVisible = isVisible;

            // Both value-setting constructors mark the event as programmatic input; the
            // parameterless one, used when deserialising, does not.
            MarkAsProgrammaticInput();
        }

        /// <summary>
        /// Short form for registering a live view: always alive and available, and not locked to
        /// any screen.
        /// </summary>
        public ApplicationViewDisplayValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId, bool isVisible, bool firstRegistration = false)
            : base(appUniqueId, name, screenId, true)
        {
            IsAvailable = true;
            ChannelViewLockedToScreenId = ScreenID.NotDefined;
            IsVisible = isVisible;
            FirstRegistration = firstRegistration;
            MarkAsProgrammaticInput();
        }

        /// <summary>
        /// Needed by protobuf-net and DataContract deserialisation; all flags stay false until
        /// members are read.
        /// </summary>
        public ApplicationViewDisplayValueEventArgs()
        {
        }

        /// <summary>
        /// Specifies if the application is available for display
        ///</summary>
        [DataMember()]
        [ProtoMember(1)]
        public bool IsAvailable { get; private set; }

        /// <summary>
        /// Specifies the application screen id that is controlling the channel view resource for this application
        ///</summary>
        [ProtoMember(2)]
        [DataMember()]
        public ScreenID ChannelViewLockedToScreenId { get; private set; }

        /// <summary>
        /// Specifies if the application should be visible for selection
        ///</summary>
        [DataMember()]
        [ProtoMember(3)]
        public bool IsVisible { get; private set; }

        /// <summary>
        /// Specifies if the application has been registered for the first time on this instance of Nucleus.
        /// </summary>
        [ProtoMember(4)]
        [DataMember()]
        public bool FirstRegistration { get; private set; }

        /// <summary>
        /// Builds a multi-line text after the base class text, for logging.
        /// </summary>
        public override string ToString()
        {
            var eventUpdateString = new StringBuilder(base.ToString());
            eventUpdateString.Append(' ');
            eventUpdateString.AppendLine($"IsAvailable: {IsAvailable}");
            eventUpdateString.AppendLine($"Channel View LockedId: {ChannelViewLockedToScreenId}");
            eventUpdateString.AppendLine($"IsVisible: {IsVisible}, FirstRegistration: {FirstRegistration}");
            return eventUpdateString.ToString();
        }
    }
}
