/*
 * Wraps a boolean limiter switch as a parameter controller. The constructor builds a private
 * LimiterFunction, which passes the function id, its two name strings, the auto section and a
 * final false to the shared boolean function base. The attributes make it relatively grouped,
 * action-linkable and stored in snapshots.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.GenericControl.GenericFunctions;

namespace PRIRORA.ConsoleIO.Control {
    public class LimiterParameterController : BoolParameterController {
        [Grouping("Relative")]
        [ActionLinkable(true)]
        [Storage("Snapshot")]
        private sealed class LimiterFunction : BoolParameterControlBoolGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "Lim ", "Limiter" };

            public LimiterFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, ConstructionOrder, autoSection, false) {
            }
        }

        public LimiterParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new LimiterFunction(functionId, autoSection)) {
        }
    }
}
