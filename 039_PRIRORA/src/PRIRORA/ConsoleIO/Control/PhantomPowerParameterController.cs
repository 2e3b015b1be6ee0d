/*
 * Wraps a boolean phantom power switch as a parameter controller. A private PhantomPowerFunction
 * passes the function id, its one-string name array, the auto section and a final false to the
 * boolean function base. It is relatively grouped, action-linkable and stored in snapshots.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.GenericControl.GenericFunctions;

namespace PRIRORA.ConsoleIO.Control {
    public sealed class PhantomPowerParameterController : BoolParameterController {
        [Grouping("Relative")]
        [ActionLinkable(true)]
        [Storage("Snapshot")]
        private sealed class PhantomPowerFunction : BoolParameterControlBoolGenericFunction {
            private static readonly string[] ConstructionOrder = new[] { "+48V" };

            public PhantomPowerFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, ConstructionOrder, autoSection, false) {
            }
        }

        public PhantomPowerParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new PhantomPowerFunction(functionId, autoSection)) {
        }
    }
}
