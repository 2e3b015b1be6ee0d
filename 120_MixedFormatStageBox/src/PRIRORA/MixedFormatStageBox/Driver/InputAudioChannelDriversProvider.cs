/*
 * Lists a device's audio input drivers in two forms, both computed once in the constructor. The
 * first holds all DanteDeviceIO inputs of the Audio sub-host, then those of the Audio4 collection.
 * The second is the same list cut to the number of transmit channels of the device's routing
 * device. Later changes to the device are not reflected, and Dispose releases nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Hal;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    public class InputAudioChannelDriversProvider : IProvidesAudioChannelDrivers
    {
        private readonly IEnumerable<DanteDeviceIO> m_allChannels;
        private readonly IEnumerable<DanteDeviceIO> m_routingMappedChannels;

        internal InputAudioChannelDriversProvider(DanteDeviceDriver device)
        {
            m_allChannels = GetAllChannels(device); 
            m_routingMappedChannels = GetRoutingMappedChannels(device); 
        }

        private DanteDeviceIO[] GetAllChannels(DanteDeviceDriver device)
        {
            var inputs = new List<DanteDeviceIO>();

            // Add normal audio inputs
            var audio = device.GetDeviceIOCollection(SubHostId.Audio);
            // A missing collection adds no inputs; OfType also drops any input that is not a
            // DanteDeviceIO.
            if (audio != null)
            {
                var analogueInputs = audio.Inputs.OfType<DanteDeviceIO>();
                inputs.AddRange(analogueInputs);
            }

            // Add XLR4 audio inputs
            var xlr4Audio = device.GetDeviceIOCollection(Xlr4AnalogueIo.Audio4);
            if (xlr4Audio != null)
            {
                var analogueInputs = xlr4Audio.Inputs.OfType<DanteDeviceIO>();
                inputs.AddRange(analogueInputs);
            }

            // Audio inputs come before Audio4 inputs, which decides what the cut in
            // GetRoutingMappedChannels keeps.
            return inputs.ToArray();
        }

        private DanteDeviceIO[] GetRoutingMappedChannels(DanteDeviceDriver device)
        {
            var inputs = new List<DanteDeviceIO>();

            // Add normal audio inputs
            var audio = device.GetDeviceIOCollection(SubHostId.Audio);
            if (audio != null)
            {
                var analogueInputs = audio.Inputs.OfType<DanteDeviceIO>();
                inputs.AddRange(analogueInputs);
            }

            // Add XLR4 audio inputs
            var xlr4Audio = device.GetDeviceIOCollection(Xlr4AnalogueIo.Audio4);
            if (xlr4Audio != null)
            {
                var analogueInputs = xlr4Audio.Inputs.OfType<DanteDeviceIO>();
                inputs.AddRange(analogueInputs);
            }

            // With no inputs there is nothing to cut, so the routing device is not consulted.
            if (inputs.Count > 0)
            {
                // Where there are more inputs than the routing device transmits, keep only those it maps.
                var danteRoutingDeviceHost = device.DanteRoutingDeviceHost;
                var routingDevice = danteRoutingDeviceHost == null ? null : danteRoutingDeviceHost.RoutingDevice;
                if (routingDevice != null)
                {
                    // Counts every transmit channel of the routing device.
                    int numMappedInputs = routingDevice.DeviceTxChannels.AllChannels.Count();

                    if (numMappedInputs < inputs.Count)
                    {
                        // Keeps the first channels in list order: with 16 Audio inputs, 4 Audio4
                        // inputs and 16 transmit channels, only the 16 Audio inputs remain.
                        return inputs.GetRange(0, numMappedInputs).ToArray();
                    }
                }
            }

            // Returned uncut when the routing device or its host is null, or when the routing
            // device has at least as many channels as there are inputs.
            return inputs.ToArray();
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

        protected virtual void Dispose(bool canDisposeManagedResources)
        {

        }
    }
}
