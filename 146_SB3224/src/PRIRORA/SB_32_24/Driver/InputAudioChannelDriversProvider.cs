/*
 * Gathers the device's Dante input channels once, at construction, into two arrays: every analogue
 * input followed by every AES input, and a routing-mapped view. When there is no routing device,
 * or it already exposes at least as many transmit channels as the specification's audio plus AES
 * input counts, both views share one array. Otherwise the mapped view is the analogue input list
 * with its trailing slots replaced by AES pairs whose channel switch is enabled. Both arrays are
 * held in readonly fields and exposed as sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.SB_32_24.Driver
{
    public class InputAudioChannelDriversProvider : IProvidesAudioChannelDrivers
    {
        readonly DanteDeviceIO[] _allAudioChannels;
        readonly DanteDeviceIO[] _routingMappedAudioChannels;

        internal InputAudioChannelDriversProvider(DanteDeviceDriver deviceDriver)
        {
            // This order is required: GetRoutingMappedAudioChannels falls back to
            // _allAudioChannels, so that field must already be set.
            _allAudioChannels = getAllAudioChannels(deviceDriver);
            _routingMappedAudioChannels = GetRoutingMappedAudioChannels(deviceDriver);
        }

        DanteDeviceIO[] getAllAudioChannels(DanteDeviceDriver deviceDriver)
        {
            List<DanteDeviceIO> allChannels = new List<DanteDeviceIO>();

            // Audio collection inputs come first and AES inputs after; a missing collection is
            // skipped, so the result is an empty array if both are absent.
            var analogueInputs = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);
            if (analogueInputs != null)
            {
                IEnumerable<DanteDeviceIO> audioInputs = analogueInputs.Inputs.OfType<DanteDeviceIO>();
                allChannels.AddRange(audioInputs);
            }

            var aesInputs = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);
            if (aesInputs != null)
            {
                IEnumerable<DanteDeviceIO> digitalInputs = aesInputs.Inputs.OfType<DanteDeviceIO>();
                allChannels.AddRange(digitalInputs);
            }

            return allChannels.ToArray();
        }

        DanteDeviceIO[] GetRoutingMappedAudioChannels(DanteDeviceDriver deviceDriver)
        {
            var rrd = deviceDriver.DanteRoutingDeviceHost?.RoutingDevice;
            // Both specification counts are ushort values widened to int, so their sum below
            // cannot overflow.
            int requestedAudioChannelCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(deviceDriver, spec => spec.AudioInputCount);
            int requestedAesChannelCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(deviceDriver, spec => spec.AesInputCount);
            if (rrd != null)
            {
                // Remapping happens only when the transmit channels cannot cover both counts, e.g.
                // 24 transmit channels against 32 audio plus 8 AES inputs.
                if (rrd.DeviceTxChannels.AllChannels.Count() < requestedAudioChannelCount + requestedAesChannelCount)
                {
                    var audioInputCollection = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);
                    // ToArray gives a new array, so the overwrites below change only this view and
                    // not the device's collection.
                    DanteDeviceIO[] audioChannels = audioInputCollection?.Inputs?.OfType<DanteDeviceIO>().ToArray();

                    if (audioChannels != null)
                    {
                        var aesInputCollection = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);
                        DanteDeviceIO[] aesChannels = aesInputCollection?.Inputs?.OfType<DanteDeviceIO>().ToArray();

                        var aesChannelSwitchCollection = deviceDriver.GetDeviceIOCollection(SubHostId.ChannelSwitch);
                        BoolDeviceParameter<bool>[] aesChannelSwitches = aesChannelSwitchCollection?.Inputs?.OfType<ChannelSwitchInput>().Select(csi => csi.EnabledParameter).ToArray();

                        // If either the AES channels or the switches are missing, the analogue
                        // array is returned unchanged.
                        if (aesChannels != null && aesChannelSwitches != null)
                        {
                            // Each switch governs an AES pair and claims the last two analogue
                            // slots per switch: with 32 audio channels and 4 switches, slots 24 to
                            // 31 are reserved. If switch 1 is on, aesChIdx is 2, so slots 26 and
                            // 27 take AES channels 2 and 3. This relies on there being at least
                            // two AES channels per switch.
                            int audioEndIdx = audioChannels.Count() - (aesChannelSwitches.Count() * 2);
                            for (int i = 0; i < aesChannelSwitches.Count(); i++)
                            {
                                if (aesChannelSwitches[i].FormattedValue == true)
                                {
                                    int aesChIdx = i * 2;
                                    //Grab out only active AES channels
                                    audioChannels[audioEndIdx + aesChIdx] = aesChannels[aesChIdx];
                                    audioChannels[audioEndIdx + aesChIdx + 1] = aesChannels[aesChIdx + 1];
                                }
                            }
                        }

                        return audioChannels;
                    }
                }
            }

            return _allAudioChannels;
        }

        /// <summary>
        /// All Channels available on this device
        /// </summary>
        public IEnumerable<DanteDeviceIO> AllChannels => _allAudioChannels;

        /// <summary>
        /// All Channels available to be mapped to audio
        /// </summary>
        public IEnumerable<DanteDeviceIO> RoutingMappedChannels => _routingMappedAudioChannels;

        /// <summary>
        /// Calls the overridable hook with true; the hook does nothing here and exists for
        /// subclasses.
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
