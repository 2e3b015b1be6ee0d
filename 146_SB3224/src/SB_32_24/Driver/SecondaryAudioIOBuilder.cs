/*
 * Builds plain analogue audio IO: for a slot it creates InputCount AnalogueInputChannelDriver
 * inputs and OutputCount AnalogueOutputChannelDriver outputs. Unlike AnalogueAudioIOBuilder, its
 * inputs are not compensated channels, so code that casts inputs to CompensatedInputChannelDriver
 * cannot be used with it.
 */
using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Builds the <see cref="AnalogueInputChannelDriver"/> and <see cref="AnalogueOutputChannelDriver"/> audio IO.
    /// </summary>
    internal sealed class SecondaryAudioIOBuilder
        : AudioDeviceIOBuilder<
            AnalogueInputChannelDriver,
            AnalogueOutputChannelDriver
          >
    {
        #region Constructors

        public SecondaryAudioIOBuilder()
        {
        }
        #endregion

        #region Overrides of AudioDeviceIOBuilder
        protected override IEnumerable<AnalogueInputChannelDriver> BuildInputChannels(Slot slot)
        {
            // Creates InputCount plain analogue inputs; the count comes from the base builder.
            return AnalogueInputChannelDriver.Create(slot, InputCount);
        }

        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return AnalogueOutputChannelDriver.Create(slot, OutputCount);
        }
        #endregion
    }
}
