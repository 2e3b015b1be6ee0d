/*
 * Event arguments for a command message. It adds the parsed CommandMessage body to the header,
 * source device and channel details kept by MessageEventArgs, and the direction defaults to RX.
 */
using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.DanteRedNetVendor.Implementation
{
    public class CommandMessageEventArgs : MessageEventArgs {
        private readonly CommandMessage body;
        
        public CommandMessageEventArgs(MessageHeader header, CommandMessage body, DeviceId deviceId, ChannelType channelType, ChannelDirection direction = ChannelDirection.RX) : base(header, deviceId, channelType, direction) {
            this.body = body;
        }

        
        public CommandMessage Body => body;
    }
}
