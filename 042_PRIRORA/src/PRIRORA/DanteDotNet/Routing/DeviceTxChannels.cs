/*
 * Specialises the channel map for TX channels: channel objects come from TxChannel's per-handle
 * cache, and it adds lookup by name or label, a label refresh over all channels, and stale marking
 * by index.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Provides access to a device's Tx channels.
    /// </summary>
    /// <remarks>There should be one instance of this class for each DanteDevice.</remarks>
    public sealed class DeviceTxChannels : DeviceChannels<TxChannel>
    {
        #region Methods

        #region Constructor

        internal DeviceTxChannels(System.Func<nint[]> getChannelHandles)
            : base(getChannelHandles)
        {
        }

        #endregion Constructor

        #endregion Methods

        #region Properties and Events

        public override string Description => "TX channels";

        #endregion Properties and Events

        #region Methods

        public TxChannel GetChannelByNameOrLabel(string name)
        {
            PriroraAssert.Assert(name != null, "name is null");

            // Scans under the base lock and returns the first channel HasNameOrLabel accepts, or
            // null if none does.
            return GetChannel(channel => channel.HasNameOrLabel(name));
        }

        protected override TxChannel GetChannelByHandle(nint channelHandle)
        {
            return TxChannel.GetOrBuild(channelHandle);
        }

        internal void RefreshLabels()
        {
            // Each RefreshLabels call runs while the base lock is held.
            ForAllChannels(channel => channel.RefreshLabels());
        }

        internal void MarkChannelAsStale(uint channelIndex)
        {
            TxChannel txChannel = GetChannelByIndex(channelIndex);
            // An index with no channel is ignored.
            txChannel?.MarkChannelAsStale();
        }

        #endregion Methods
    }
}
