/*
 * Wraps a boolean lock switch as a parameter controller. A private LockFunction, built by the
 * constructor, passes the function id, its name array (the same string twice), the auto section
 * and a final false to the boolean function base. Attributes make it LinkTo-grouped,
 * action-linkable and stored in snapshots.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.GenericFunctions;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConsoleIO.Control {
    public class LockParameterController : BoolParameterController {
        [Grouping("LinkTo")]
        [ActionLinkable(true)]
        [Storage("Snapshot")]
        private sealed class LockFunction : BoolParameterControlBoolGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "Lock", "Lock" };

            public LockFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, ConstructionOrder, autoSection, false) {
            }
        }

        public LockParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new LockFunction(functionId, autoSection)) {
        }
    }
}
