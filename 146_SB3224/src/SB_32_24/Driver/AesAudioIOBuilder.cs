/*
 * Builds the AES digital channels that SB_32_24_DeviceDriverBase returns from
 * GetAesChannelsBuilder. For a slot it creates InputCount input drivers and OutputCount output
 * drivers, with both counts coming from the base builder.
 */
using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Builds the AES audio inputs and outputs for the SB 32.24 device drivers.
    /// </summary>
    internal sealed class AesAudioIOBuilder
        : AudioDeviceIOBuilder<
            DigitalInputChannelDriver,
            DigitalOutputChannelDriver
          >
    {
        #region Constructors

        public AesAudioIOBuilder()
        {
        }
        #endregion

        #region Overrides of AudioDeviceIOBuilder
        protected override IEnumerable<DigitalInputChannelDriver> BuildInputChannels(Slot slot)
        {
            // The factory takes 1 ahead of the count, unlike the analogue builders, whose Create
            // gets only the slot and the count.
            return DigitalInputChannelDriver.CreateInstances(slot, 1, InputCount);
        }

        protected override IEnumerable<DigitalOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return DigitalOutputChannelDriver.CreateInstances(slot, 1, OutputCount);
        }
        #endregion
    }
}
