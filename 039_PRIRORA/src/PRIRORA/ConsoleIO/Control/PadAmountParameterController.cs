/*
 * Exposes an integer pad amount as a parameter controller. A private PadAmountFunction hands 0,
 * int.MinValue and int.MaxValue to its integer base, then wires in an integer-display knob
 * assigner, no storage and no grouping, matching its None attributes.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConsoleIO.Control {
    public sealed class PadAmountParameterController : IntParameterController {
        [Grouping("None")]
        [ActionLinkable(true)]
        [Storage("None")]
        private sealed class PadAmountFunction : ParameterControlIntRealGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "PdAm", "Pad Amount" };

            public PadAmountFunction(FunctionId functionId, AutoSection autoSection)
                : base(0, int.MinValue, int.MaxValue) {
                // The assigner, storage and grouping each receive this instance, so they are built
                // here in the body; this cannot be used in the base call.
                this.SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.Integer, ConstructionOrder, this),
                                  new NoGenericStorage(this),
                                  new NoGenericGrouping(this));
            }
        }

        public PadAmountParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new PadAmountFunction(functionId, autoSection)) {
        }
    }
}
