/*
 * Supplies an AES slot's channel drivers: each override passes the slot and the base's InputCount
 * or OutputCount to that driver type's static factory.
 */
using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AesAudioDeviceIOBuilder :
        AudioDeviceIOBuilder<DigitalInputChannelDriver, DigitalOutputChannelDriver>
    {
        public AesAudioDeviceIOBuilder()
        {

        }

        protected override IEnumerable<DigitalInputChannelDriver> BuildInputChannels(Slot slot)
        {
            return DigitalInputChannelDriver.CreateForSlot(slot, 1, InputCount);
        }

        protected override IEnumerable<DigitalOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            // The factory makes OutputCount / 2 pairs (integer division) and asserts it returns
            // exactly OutputCount channels.
            return DigitalOutputChannelDriver.CreateChannels(slot, OutputCount);
        }
    }
}
