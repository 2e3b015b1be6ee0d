using DanteFacade;

namespace PRIRORA.DraneNo.Metering
{
    /// <summary>
    /// An abstract class that serves as a base for classes that act as a client connecting to MeterServer
    /// </summary>
    /// <remarks>
    /// This base class provides information about what sort of metering information they want to receive (device, and what
    /// indexes), and is used and robustly compared by MeteringServer, to disconnect a client correctly
    /// </remarks>
    public abstract class MeteringClient
    {
        /// <summary>
        /// Set once in the constructor and exposed unchanged through ChannelRanges; the fake meter
        /// generator reads its offsets and counts to size its arrays.
        /// </summary>
        private readonly DanteChannelRanges m_DanteChannelRanges;

        /// <summary>
        /// The device to send messages from
        /// </summary>
        public DeviceId DeviceId { get; private set; }

        /// <summary>
        /// The range of channels to get the current meter values for
        /// </summary>
        public abstract SlotRange SlotRange { get; }

        public DanteChannelRanges ChannelRanges => m_DanteChannelRanges;

        /// <summary>
        /// The device id must not be null, because MeteringServerClientRegistry.ConnectClient
        /// throws ArgumentException for a client without a device.
        /// </summary>
        protected MeteringClient(DeviceId deviceId, DanteChannelRanges channelRanges)
        {
            DeviceId = deviceId;
            m_DanteChannelRanges = channelRanges;
        }

        /// <summary>
        /// Called by MeteringServer when it has dropped the client
        /// </summary>
        protected internal virtual void HandleDroppedFromServer()
        {
        }
    }
}
