using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;
using System.Collections.Generic;

// ReSharper disable CheckNamespace
namespace SB_32_24.Driver
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// A device channel builder
    /// </summary>
    internal sealed class ConfigSettingsPaneEditor : AudioDeviceIOBuilder<ConnectionInfoPaneEditor, LineListPaneEditor>
    {
        /// <summary>
        /// A device channel builder
        /// </summary>
        public ConfigSettingsPaneEditor() { }
         
        /// <summary>
        /// Builds the input channels.
        /// </summary>
        protected override IEnumerable<ConnectionInfoPaneEditor> BuildInputChannels(Slot slot)
        {
            // Creates InputCount AES input channels for the slot.
            return ConnectionInfoPaneEditor.CloneConditionAndSplitFunction(slot, InputCount);
        }
         
        /// <summary>
        /// Builds the output channels.
        /// </summary>
        protected override IEnumerable<LineListPaneEditor> BuildOutputChannels(Slot slot)
        {
            // Creates OutputCount AES output channels for the slot.
            return LineListPaneEditor.CloneConditionAndSplitFunction(slot, OutputCount);
        }
    }
}
