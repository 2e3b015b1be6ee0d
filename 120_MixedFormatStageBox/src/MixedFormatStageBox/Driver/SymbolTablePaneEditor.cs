/*
 * Audio channel builder for a slot: inputs come from the DomainContextPaneEditor factory and
 * outputs from OutlineLayoutPaneEditor's pair-based factory, each sized by the builder's counts.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class SymbolTablePaneEditor : AudioDeviceIOBuilder<DomainContextPaneEditor, OutlineLayoutPaneEditor>
    {
        #region Overrides

        protected override System.Collections.Generic.IEnumerable<DomainContextPaneEditor> BuildInputChannels(Slot slot)
        {
            return DomainContextPaneEditor.CloneConditionAndSplitFunction(slot, this.InputCount);
        }

        protected override System.Collections.Generic.IEnumerable<OutlineLayoutPaneEditor> BuildOutputChannels(Slot slot)
        {
            // OutputCount must be even, or the factory's check that the channel count matches
            // can't hold.
            return OutlineLayoutPaneEditor.CloneConditionAndSplitFunction(slot, this.OutputCount);
        }

        #endregion
    }
}
