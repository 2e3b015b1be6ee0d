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
    internal sealed class OutlineTokenPaneEditor : AudioDeviceIOBuilder<BookmarkTypePaneEditor, TextFileServicePaneEditor>
    {
        /// <summary>
        /// A device channel builder
        /// </summary>
        public OutlineTokenPaneEditor() { }
         
        /// <summary>
        /// Builds the input channels.
        /// </summary>
        protected override IEnumerable<BookmarkTypePaneEditor> BuildInputChannels(Slot slot)
        {
            // Creates InputCount BookmarkTypePaneEditor channels for the slot; the driver later
            // casts its analogue inputs to this type.
            return BookmarkTypePaneEditor.CloneConditionAndSplitFunction(slot, InputCount); 
        } 

        /// <summary>
        /// Builds the output channels.
        /// </summary>
        protected override IEnumerable<TextFileServicePaneEditor> BuildOutputChannels(Slot slot)
        {
            // Creates OutputCount output channels for the slot; a count of zero is expected to
            // yield none.
            return TextFileServicePaneEditor.CloneConditionAndSplitFunction(slot, OutputCount); 
        }
    }
}
