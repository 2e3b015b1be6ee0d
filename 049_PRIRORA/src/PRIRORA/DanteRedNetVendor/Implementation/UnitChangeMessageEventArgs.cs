/*
 * Event arguments for a unit change message. It adds the parsed UnitChangeMessage body to the
 * header, source device and channel details from MessageEventArgs, and the direction defaults to
 * RX.
 */
using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.DanteRedNetVendor.Implementation
{
    public class UnitChangeMessageEventArgs : MessageEventArgs {
        private readonly UnitChangeMessage body;
        
        public UnitChangeMessageEventArgs(MessageHeader header, UnitChangeMessage body, DeviceId deviceId, ChannelType channelType, ChannelDirection direction = ChannelDirection.RX) : base(header, deviceId, channelType, direction) {
            this.body = body;
        }

        
        public UnitChangeMessage Body => body;
    }
}
