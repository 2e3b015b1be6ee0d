/*
 * Lists a device's audio output drivers in the way the input provider lists inputs. The first list
 * holds all DanteDeviceIO outputs of the Audio sub-host, then those of the Audio4 collection. The
 * second is that list cut to the routing device's receive-channel count. Both are computed once at
 * construction, and Dispose releases nothing.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Hal;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    public class OutputAudioChannelDriversProvider : IProvidesAudioChannelDrivers
    {
        private readonly IEnumerable<DanteDeviceIO> m_allChannels;
        private readonly IEnumerable<DanteDeviceIO> m_routingMappedChannels;

        internal OutputAudioChannelDriversProvider(DanteDeviceDriver device)
        {
            m_allChannels = GetAllChannels(device);
            m_routingMappedChannels = GetRoutingMappedChannels(device);
        }

        private DanteDeviceIO[] GetAllChannels(DanteDeviceDriver device)
        {
            var outputs = new List<DanteDeviceIO>();

            // Add normal audio outputs
            var audio = device.GetDeviceIOCollection(SubHostId.Audio);
            // A null collection adds no outputs, and OfType skips outputs that are not
            // DanteDeviceIO.
            if (audio != null)
            {
                var analogueOutputs = audio.Outputs.OfType<DanteDeviceIO>();
                outputs.AddRange(analogueOutputs);
            }

            // Add XLR4 audio outputs
            var xlr4Audio = device.GetDeviceIOCollection(Xlr4AnalogueIo.Audio4);
            if (xlr4Audio != null)
            {
                var analogueOutputs = xlr4Audio.Outputs.OfType<DanteDeviceIO>();
                outputs.AddRange(analogueOutputs);
            }

            return outputs.ToArray();
        }

        private DanteDeviceIO[] GetRoutingMappedChannels(DanteDeviceDriver device)
        {
            var outputs = new List<DanteDeviceIO>();

            // Add normal audio outputs
            var audio = device.GetDeviceIOCollection(SubHostId.Audio);
            if (audio != null)
            {
                var analogueOutputs = audio.Outputs.OfType<DanteDeviceIO>();
                outputs.AddRange(analogueOutputs);
            }

            // Add XLR4 audio outputs
            var xlr4Audio = device.GetDeviceIOCollection(Xlr4AnalogueIo.Audio4);
            if (xlr4Audio != null)
            {
                var analogueOutputs = xlr4Audio.Outputs.OfType<DanteDeviceIO>();
                outputs.AddRange(analogueOutputs);
            }

            // Unlike the input provider, this has no empty-list check; with no outputs the count
            // test below is false and an empty array is returned.
            var danteRoutingDeviceHost = device.DanteRoutingDeviceHost;
            var routingDevice = danteRoutingDeviceHost == null ? null : danteRoutingDeviceHost.RoutingDevice;
            if (routingDevice != null)
            {
                // Receive channels are counted here, where the input provider counts transmit
                // channels.
                int numMappedOutputs = routingDevice.DeviceRxChannels.AllChannels.Count();

                if (numMappedOutputs < outputs.Count)
                {
                    // Keeps the first numMappedOutputs in list order: 8 Audio outputs and 2 Audio4
                    // outputs with 8 receive channels leave only the Audio outputs.
                    return outputs.GetRange(0, numMappedOutputs).ToArray();
                }
            }

            // Uncut when there is no routing device or host, or when the routing device has at
            // least as many receive channels as there are outputs.
            return outputs.ToArray();
        }

        public IEnumerable<DanteDeviceIO> AllChannels
        {
            get { return m_allChannels; }
        }

        public IEnumerable<DanteDeviceIO> RoutingMappedChannels
        {
            get { return m_routingMappedChannels; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing; a derived class may override it, since the public Dispose calls it with
        /// true.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {

        }
    }
}
