/*
 * Builds the analogue audio IO for the B driver. Its inputs are CompensatedInputChannelDriver
 * instances. The B driver later casts every audio input to that type to set gain ranges and
 * register switch parameters, so changing the input type here makes those casts throw.
 */
using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Builds the analogue audio inputs and outputs for <see cref="SB_32_24_B_DeviceDriver"/>.
    /// </summary>
    internal sealed class AnalogueAudioIOBuilder
        : AudioDeviceIOBuilder<
            CompensatedInputChannelDriver,
            AnalogueOutputChannelDriver
          >
    {
        #region Constructors

        public AnalogueAudioIOBuilder()
        {
        }
        #endregion

        #region Overrides of AudioDeviceIOBuilder
        protected override IEnumerable<CompensatedInputChannelDriver> BuildInputChannels(Slot slot)
        {
            // Creates InputCount compensated input channels for the slot; the B driver's attribute
            // sets 32 audio inputs.
            return CompensatedInputChannelDriver.Create(slot, InputCount);
        }

        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return AnalogueOutputChannelDriver.Create(slot, OutputCount);
        }
        #endregion
    }
}
