using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;
// ReSharper disable CheckNamespace
namespace SB_32_24.Driver
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// A channel switch input builder
    /// </summary>
    internal sealed class SymbolInvokerPaneEditor : SourceDeviceIOBuilder<ChannelSwitchInput>
    {
        /// <summary>
        /// A channel switch input builder
        /// </summary>
        public SymbolInvokerPaneEditor() { }

        /// <summary>
        /// Number is passed through unchanged as the switch number within the slot.
        /// </summary>
        protected override ChannelSwitchInput BuildOne(Slot slot, int number)
        {
            return new ChannelSwitchInput(slot, number);
        }
    }
}
