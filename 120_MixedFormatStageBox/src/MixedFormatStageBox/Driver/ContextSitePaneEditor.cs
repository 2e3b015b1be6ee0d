/*
 * Builds the audio channels for a slot. Outputs come straight from the FunctionEditorPaneEditor
 * factory, while each input number from 1 to InputCount gets its own channel type. The nested
 * helper objects carry the builder, the slot and the current input number into the LINQ callbacks.
 * For each input, membership in InputsWithMic is checked first, then LineOnlyInputsHaveGain, and
 * the remaining inputs fall back to DialogListPaneEditor.
 */
using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// A builder for the audio input and output channels of a device.
    /// </summary>
    internal sealed class ContextSitePaneEditor : AudioDeviceIOBuilder<DanteDeviceIO, FunctionEditorPaneEditor>
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether line-only inputs have gain.
        /// </summary>
        public bool LineOnlyInputsHaveGain { get; set; }

        /// <summary>
        /// Gets or sets the array of inputs that includes microphone preamps.
        /// </summary>
        public ushort[] InputsWithMic { get; set; }

        #endregion

        #region Overrides

        protected override System.Collections.Generic.IEnumerable<DanteDeviceIO> BuildInputChannels(Slot slot)
        {
            DeviceDesignerPaneEditor e = new DeviceDesignerPaneEditor();
            e.valuesDisposed = this;
            e.currentPath = slot;
            // SelectMany flattens the one-channel sequence from each factory call, and ToList
            // builds every input at once, in input order.
            return Enumerable.Range(1, (int) this.InputCount)
                      .SelectMany(e.ConnectDevice).ToList();
        }

        protected override System.Collections.Generic.IEnumerable<FunctionEditorPaneEditor> BuildOutputChannels(Slot slot)
        {
            return FunctionEditorPaneEditor.CloneConditionAndSplitFunction(slot, this.OutputCount);
        }

        #endregion

        private sealed class DeviceDesignerPaneEditor
        {
            public ContextSitePaneEditor valuesDisposed;
            public Slot currentPath;
            internal System.Collections.Generic.IEnumerable<DanteDeviceIO> ConnectDevice(int valuesDisposed)
            {
                TemplateCollectionPaneEditor e = new TemplateCollectionPaneEditor();
                e.valuesDisposed = valuesDisposed;
                // A null InputsWithMic means no input takes the mic path. For example, with
                // InputCount 4, InputsWithMic {1, 2} and LineOnlyInputsHaveGain false, inputs 1
                // and 2 come from DockingPaneLoaderPaneEditor and inputs 3 and 4 from
                // DialogListPaneEditor; with the flag true, inputs 3 and 4 come from
                // TreeNodeSettingsPaneEditor instead.
                if (this.valuesDisposed.InputsWithMic != null &&
                    Array.Exists(this.valuesDisposed.InputsWithMic, e.SplitFunction))
                {
                    return DockingPaneLoaderPaneEditor
                    	    .CloneConditionAndSplitFunction(currentPath, 1,
                                                              (ushort) e.valuesDisposed);
                }
                if (this.valuesDisposed.LineOnlyInputsHaveGain)
                {
                    return TreeNodeSettingsPaneEditor
                    	    .CloneConditionAndSplitFunction(currentPath,
                                                              1, (ushort) e.valuesDisposed);
                }
                return DialogListPaneEditor
                	    .CloneConditionAndSplitFunction(currentPath, 1,
                                                         (ushort) e.valuesDisposed);
            }
        }
        private sealed class TemplateCollectionPaneEditor
        {
            public int valuesDisposed;
            /// <summary>
            /// Predicate for Array.Exists: true when an entry of InputsWithMic equals the stored
            /// input number.
            /// </summary>
            internal bool SplitFunction(ushort valuesDisposed)
            {
                return valuesDisposed == this.valuesDisposed;
            }
        }
    }
}
