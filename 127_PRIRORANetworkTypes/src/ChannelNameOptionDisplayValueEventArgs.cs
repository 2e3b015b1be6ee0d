/*
 * Holds several alternative labels for a channel on top of the long and short names from the base
 * type, and picks one by option. The copy constructor takes over the base-class names, then
 * callers fill the label properties; GetName returns whichever of them the option selects.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {

    [DataContract, ProtoContract]
    public class ChannelNameOptionDisplayValueEventArgs : NameDisplayValueEventArgs {

        public ChannelNameOptionDisplayValueEventArgs() {

        }

        /// <summary>
        /// Copies only the four base name fields; the five label properties stay null until they
        /// are set.
        /// </summary>
        public ChannelNameOptionDisplayValueEventArgs(NameDisplayValueEventArgs baseClassArgs) :
            base(baseClassArgs.LongNameEditStatus, baseClassArgs.LongName, baseClassArgs.ShortNameEditStatus, baseClassArgs.ShortName) {
        }

        [DataMember, ProtoMember(1)]
        public string UserLabel { get; set; }

        [DataMember, ProtoMember(2)]
        public string InheritedLabel { get; set; }

        [DataMember, ProtoMember(3)]
        public string IoLogicalDevice { get; set; }

        [DataMember, ProtoMember(4)]
        public string IoPhysicalDevice { get; set; }

        [DataMember, ProtoMember(5)]
        public string PathNumber { get; set; }

        /// <summary>
        /// ChannelNameData returns the inherited LongName rather than a label of its own; an option
        /// with no case here throws NotImplementedException instead of returning null.
        /// </summary>
        public string GetName(ChannelNameOption option) {
            switch (option) {
                case ChannelNameOption.UserLabel:
                    return UserLabel;
                case ChannelNameOption.InheritedLabel:
                    return InheritedLabel;
                case ChannelNameOption.IoLogicalDevice:
                    return IoLogicalDevice;
                case ChannelNameOption.IoPhysicalDevice:
                    return IoPhysicalDevice;
                case ChannelNameOption.PathNumber:
                    return PathNumber;
                case ChannelNameOption.ChannelNameData:
                    return LongName;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
