/*
 * Collects the device's Dante output channels at construction, audio outputs first and then AES
 * outputs, and exposes the same array as both the full and the routing-mapped channel set.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.SB_32_24.Driver
{
    public class OutputAudioChannelDriversProvider : IProvidesAudioChannelDrivers
    {
        readonly DanteDeviceIO[] _allAudioChannels;

        internal OutputAudioChannelDriversProvider(DanteDeviceDriver deviceDriver)
        {
            _allAudioChannels = getAllAudioChannels(deviceDriver);
        }

        DanteDeviceIO[] getAllAudioChannels(DanteDeviceDriver deviceDriver)
        {
            List<DanteDeviceIO> allChannels = new List<DanteDeviceIO>();

            // The variable is reused for the AES lookup below; a missing collection adds nothing,
            // so with neither present the array is empty.
            var deviceIO = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);
            if (deviceIO != null)
            {
                IEnumerable<DanteDeviceIO> audioOutputs = deviceIO.Outputs.OfType<DanteDeviceIO>();
                allChannels.AddRange(audioOutputs);
            }

            deviceIO = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);
            if (deviceIO != null)
            {
                IEnumerable<DanteDeviceIO> digitalOutputs = deviceIO.Outputs.OfType<DanteDeviceIO>();
                allChannels.AddRange(digitalOutputs);
            }

            return allChannels.ToArray();
        }

        /// <summary>
        /// All Channels available on this device
        /// </summary>
        public IEnumerable<DanteDeviceIO> AllChannels => _allAudioChannels;

        /// <summary>
        /// All Channels available to be mapped to audio. Output does not support routing.
        /// </summary>
        public IEnumerable<DanteDeviceIO> RoutingMappedChannels => _allAudioChannels;

        /// <summary>
        /// Forwards to the overridable hook with true; that hook is empty here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }
    }
}
