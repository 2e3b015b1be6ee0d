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
    internal sealed class CommandFactoryPaneEditor : AudioDeviceIOBuilder<ViewResolverPaneEditor, TextFileServicePaneEditor>
    {
        /// <summary>
        /// A device channel builder
        /// </summary>
        public CommandFactoryPaneEditor() { }

        /// <summary>
        /// Creates InputCount ViewResolverPaneEditor input channels for the slot.
        /// </summary>
        protected override IEnumerable<ViewResolverPaneEditor> BuildInputChannels(Slot slot)
        {
            return ViewResolverPaneEditor.CloneConditionAndSplitFunction(slot, InputCount);
        }

        protected override IEnumerable<TextFileServicePaneEditor> BuildOutputChannels(Slot slot)
        { 
            // Outputs use the same TextFileServicePaneEditor type as OutlineTokenPaneEditor.
            return TextFileServicePaneEditor.CloneConditionAndSplitFunction(slot, OutputCount);
        }
    }
}
