/*
 * Wraps a boolean pad switch for a live mic amp as a parameter controller. The constructor builds
 * a private PadFunction, which passes the function id, a single name string, the auto section and
 * a final false to the boolean function base. It is grouped by LinkTo, action-linkable and stored
 * in snapshots.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.GenericControl.GenericFunctions;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConsoleIO.Control {
    public sealed class LiveMicAmpPadParameterController : BoolParameterController {
        public const bool DefaultValue = false;

        [Grouping("LinkTo")]
        [ActionLinkable(true)]
        [Storage("Snapshot")]
        private sealed class PadFunction : BoolParameterControlBoolGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "Pad " };

            public PadFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, ConstructionOrder, autoSection, false) {
            }
        }

        public LiveMicAmpPadParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new PadFunction(functionId, autoSection)) {
        }
    }
}
