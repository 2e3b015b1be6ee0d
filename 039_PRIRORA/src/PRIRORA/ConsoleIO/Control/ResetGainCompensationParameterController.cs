/*
 * Provides a momentary boolean reset: once a true value reaches UpdateHardware, the base applies
 * it and the function then sets itself back to false. Grouping is MasterSetsSlaves and storage is
 * None, and unlike the other boolean controllers here it has no ActionLinkable attribute.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.IONet.GenericControl.GenericFunctions;

namespace PRIRORA.ConsoleIO.Control {
    public sealed class ResetGainCompensationParameterController : BoolParameterController {
        [Grouping("MasterSetsSlaves")]
        [Storage("None")]
        private sealed class ResetGainCompensationFunction : BoolParameterControlBoolGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "RCmp", "Reset Gain Compensation" };

            public ResetGainCompensationFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, ConstructionOrder, autoSection, false) {
            }

            protected override void UpdateHardware() {
                // The base runs first so the pressed value is applied before it is cleared below.
                base.UpdateHardware();

                // If pressed then unlatch back to false
                if (this.CurrentBoolValue.BoolValue) {
                    this.SetValue(BoolValueEventArgs.False, false, FunctionNewValueOrigin.Unknown);
                }
            }
        }

        public ResetGainCompensationParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new ResetGainCompensationFunction(functionId, autoSection)) {
        }
    }
}
