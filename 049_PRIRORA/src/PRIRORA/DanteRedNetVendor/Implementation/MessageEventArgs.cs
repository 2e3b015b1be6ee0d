/*
 * Base event arguments for every received vendor message. They carry the parsed header, the source
 * device id, the channel type and the direction. The direction defaults to RX when the caller
 * gives none. All values are set once in the constructor and then only read.
 */
using DanteFacade;
using DanteFacade.ConMon;
using System;

namespace PRIRORA.DanteRedNetVendor.Implementation {
    public class MessageEventArgs : EventArgs {
        private readonly DeviceId deviceId;
        private readonly ChannelType channelType;
        private readonly ChannelDirection direction;
        private readonly MessageHeader header;
        
        public MessageEventArgs(MessageHeader header, DeviceId deviceId, ChannelType channelType, ChannelDirection direction = ChannelDirection.RX) {
            this.deviceId = deviceId;
            this.channelType = channelType;
            this.direction = direction;
            this.header = header;
        }
        
        public DeviceId DeviceId => deviceId;
        
        public ChannelType ChannelType => channelType;
        
        public ChannelDirection Direction => direction;
        
        public MessageHeader Header => header;
    }
}
