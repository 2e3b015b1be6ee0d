using PRIRORA.DanteDotNet.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Provides access to a device's Rx channels and information about their subscriptions.
    /// There should be one instance of this class for each RoutingDevice.
    /// </summary>
    public sealed class DeviceRxChannels : DeviceChannels<RxChannel>
    {
        #region Methods

        #region Constructor

        internal DeviceRxChannels(System.Func<nint[]> getChannelHandles)
            : base(getChannelHandles)
        {
        }

        #endregion Constructor

        #endregion Methods

        #region Properties and Events

        public override string Description => "RX channels";

        #endregion Properties and Events

        #region Methods

        /// <summary>
        /// Reuses the cached channel for a handle, so a refresh keeps existing objects and their
        /// event subscribers.
        /// </summary>
        protected override RxChannel GetChannelByHandle(nint channelHandle)
        {
            return RxChannel.GetOrBuild(channelHandle);
        }

        /// <summary>
        /// An unknown index is ignored.
        /// </summary>
        internal void MarkChannelAsStale(uint channelIndex)
        {
            RxChannel rxChannel = GetChannelByIndex(channelIndex);
            rxChannel?.MarkChannelAsStale();
        }
        #endregion Methods
    }
}
