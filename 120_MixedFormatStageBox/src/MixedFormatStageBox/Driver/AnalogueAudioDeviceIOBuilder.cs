/*
 * Builds the channel drivers for an analogue slot, choosing each input's driver type from two
 * settings made before building. An input whose number is in InputsWithMic gets a mic driver.
 * Other inputs get a line-gain driver when LineOnlyInputsHaveGain is true, and a driver without
 * gain otherwise. All outputs come from one factory call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AnalogueAudioDeviceIOBuilder :
        AudioDeviceIOBuilder<DanteDeviceIO, AnalogueOutputChannelDriver>
    {
        public AnalogueAudioDeviceIOBuilder()
        {

        }

        public bool LineOnlyInputsHaveGain { get; set; }
        /// <summary>
        /// One-based input numbers; null means no input has a mic.
        /// </summary>
        public ushort[] InputsWithMic { get; set; }

        protected override IEnumerable<DanteDeviceIO> BuildInputChannels(Slot slot)
        {
            // With InputCount 4, InputsWithMic {2} and LineOnlyInputsHaveGain true, input 2 gets a
            // mic driver and inputs 1, 3 and 4 get line-gain drivers. ToList creates them all once
            // here rather than on each enumeration.
            return Enumerable.Range(1, InputCount)
                .SelectMany<int, DanteDeviceIO>(
                    _ =>
                    {
                        if (InputsWithMic != null && Array.Exists(InputsWithMic, c => c == (ushort)_))
                        {
                            // This input has a mic.
                            return AnalogueInputWithMicChannelDriver.AddAndAddress(slot, 1, (UInt16)_);
                        }
                        else if (LineOnlyInputsHaveGain)
                        {
                            // This input is line only
                            return AnalogueInputWithLineGainChannelDriver.AddAndAddress(slot, 1, (UInt16)_);

                        }
                        else
                        {
                            // This input has no gain control
                            return AnalogueInputChannelDriver.AddAndAddress(slot, 1, (UInt16)_);
                        }

                    })
                .ToList();
        }

        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return AnalogueOutputChannelDriver.AddAndAddress(slot, OutputCount);
        }
    }
}
