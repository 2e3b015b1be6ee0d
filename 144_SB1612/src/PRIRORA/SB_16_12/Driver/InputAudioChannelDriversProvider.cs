/*
 * Gathers a device driver's input channel drivers into arrays once, in the constructor, so
 * channels the driver gains later are not reflected. Both arrays are filled the same way. Inputs
 * of the network audio sub-host come first, then inputs of the AES sub-host. Only entries that are
 * DanteDeviceIO are kept, and a sub-host whose collection is null is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.SB_16_12.Driver
{
    /// <summary>
    ///     An implementation of IProvidesAudioChannelDrivers for input modules.
    /// </summary>
    public class InputAudioChannelDriversProvider : IProvidesAudioChannelDrivers
    {
        private readonly DanteDeviceIO[] audioChannels;
        private readonly DanteDeviceIO[] routingMappedChannels;

        internal InputAudioChannelDriversProvider(DanteDeviceDriver deviceDriver)
        {
            audioChannels = CollectAllChannels(deviceDriver);
            // CollectRoutingMappedChannels gathers the same channels as CollectAllChannels, but
            // into a separate array, so the two properties never return the same instance.
            routingMappedChannels = CollectRoutingMappedChannels(deviceDriver);
        }

        private DanteDeviceIO[] CollectAllChannels(DanteDeviceDriver deviceDriver)
        {
            var channelDrivers = new List<DanteDeviceIO>();

            var networkAudio = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);
            if (networkAudio != null)
            {
                // OfType silently drops any input that is not a DanteDeviceIO instead of throwing.
                IEnumerable<DanteDeviceIO> networkInputChannels = networkAudio.Inputs.OfType<DanteDeviceIO>();
                channelDrivers.AddRange(networkInputChannels);
            }

            var audioInterface = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);
            if (audioInterface != null)
            {
                IEnumerable<DanteDeviceIO> interfaceInputChannels = audioInterface.Inputs.OfType<DanteDeviceIO>();
                channelDrivers.AddRange(interfaceInputChannels);
            }

            // The result holds network audio channels followed by AES channels; with neither
            // sub-host present it is an empty array, not null.
            return channelDrivers.ToArray();
        }

        private DanteDeviceIO[] CollectRoutingMappedChannels(DanteDeviceDriver deviceDriver)
        {
            var channels = new List<DanteDeviceIO>();

            var networkAudio = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);
            if (networkAudio != null)
            {
                IEnumerable<DanteDeviceIO> networkInputChannels = networkAudio.Inputs.OfType<DanteDeviceIO>();
                channels.AddRange(networkInputChannels);
            }

            var audioInterface = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);
            if (audioInterface != null)
            {
                IEnumerable<DanteDeviceIO> interfaceInputChannels = audioInterface.Inputs.OfType<DanteDeviceIO>();
                channels.AddRange(interfaceInputChannels);
            }

            return channels.ToArray();
        }

        public IEnumerable<DanteDeviceIO> AllChannels
        {
            get { return audioChannels; }
        }

        public IEnumerable<DanteDeviceIO> RoutingMappedChannels
        {
            get { return routingMappedChannels; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Nothing here needs releasing; Dispose() calls this with true so a derived class can
        /// override it.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }
    }
}
