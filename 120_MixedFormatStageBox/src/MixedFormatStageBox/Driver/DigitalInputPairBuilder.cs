/*
 * Supplies the per-item step of the generic source builder, turning each slot and number pair into
 * a DigitalInputPairDriver.
 */
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalInputPairBuilder : PRIRORA.DraneNo.IODevice.Construction.SourceDeviceIOBuilder<PRIRORA.MixedFormatStageBox.Driver.DigitalInputPairDriver> 
    {
        public DigitalInputPairBuilder() { }

        protected override PRIRORA.MixedFormatStageBox.Driver.DigitalInputPairDriver BuildOne(PRIRORA.IONet.Domains.Slot slot, int number)
        {
            // Slot and number are passed through unchanged, so numbering comes from the caller.
            return new DigitalInputPairDriver(slot, number);
        }
    }
}
