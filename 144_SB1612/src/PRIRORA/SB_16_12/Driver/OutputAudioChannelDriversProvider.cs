/*
 * Output-side counterpart of the input provider. The constructor collects, once, the DanteDeviceIO
 * outputs of the network audio sub-host followed by those of the AES sub-host, skipping any
 * sub-host whose collection is null.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.SB_16_12.Driver
{
    /// <summary>
    ///     An implementation of IProvidesAudioChannelDrivers for output modules.
    /// </summary>
    public class OutputAudioChannelDriversProvider : IProvidesAudioChannelDrivers
    {
        private readonly DanteDeviceIO[] audioChannels;

        internal OutputAudioChannelDriversProvider(DanteDeviceDriver deviceDriver)
        {
            audioChannels = CollectAllChannels(deviceDriver);
        }

        private DanteDeviceIO[] CollectAllChannels(DanteDeviceDriver deviceDriver)
        {
            var channelDrivers = new List<DanteDeviceIO>();

            var networkAudio = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);
            if (networkAudio != null)
            {
                IEnumerable<DanteDeviceIO> networkOutputChannels = networkAudio.Outputs.OfType<DanteDeviceIO>();
                channelDrivers.AddRange(networkOutputChannels);
            }

            var audioInterface = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);
            if (audioInterface != null)
            {
                IEnumerable<DanteDeviceIO> interfaceOutputChannels = audioInterface.Outputs.OfType<DanteDeviceIO>();
                channelDrivers.AddRange(interfaceOutputChannels);
            }

            // The array is empty when neither sub-host collection exists or none of their outputs
            // is a DanteDeviceIO.
            return channelDrivers.ToArray();
        }

        public IEnumerable<DanteDeviceIO> AllChannels
        {
            get { return audioChannels; }
        }

        public IEnumerable<DanteDeviceIO> RoutingMappedChannels
        {
            // Returns the same array instance as AllChannels, so every output channel counts as
            // routing-mapped.
            get { return audioChannels; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Holds nothing to release; Dispose() forwards here with true for derived classes.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }
    }
}
