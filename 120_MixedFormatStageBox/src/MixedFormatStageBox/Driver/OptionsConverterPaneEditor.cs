/*
 * Source builder whose BuildOne creates a new DigitalInputPairDriver for each slot and number it
 * is given.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class OptionsConverterPaneEditor : SourceDeviceIOBuilder<DigitalInputPairDriver>
    {
        #region Overrides

        protected override DigitalInputPairDriver BuildOne(Slot slot, int number)
        {
            return new DigitalInputPairDriver(slot, number);
        }

        #endregion
    }
}
