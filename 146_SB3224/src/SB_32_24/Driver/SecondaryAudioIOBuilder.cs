using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Builds the <see cref="StubSitePluginEventArgs"/> and <see cref="ViewLoaderPluginEventArgs"/> audio IO.
    /// </summary>
    internal sealed class SecondaryAudioIOBuilder
        : AudioDeviceIOBuilder<
            StubSitePluginEventArgs,
            ViewLoaderPluginEventArgs
          >
    {
        #region Constructors

        /// <summary>
        /// Pairs the same output type used by the analogue builder with a different input type.
        /// </summary>
        public SecondaryAudioIOBuilder()
        {
        }
        #endregion

        #region Overrides of AudioDeviceIOBuilder
        protected override IEnumerable<StubSitePluginEventArgs> BuildInputChannels(Slot slot)
        {
            // Inputs are numbered from 1 through InputCount.
            return StubSitePluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, InputCount);
        }

        protected override IEnumerable<ViewLoaderPluginEventArgs> BuildOutputChannels(Slot slot)
        {
            // Outputs are numbered from 1 through OutputCount.
            return ViewLoaderPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, OutputCount);
        }
        #endregion
    }
}
