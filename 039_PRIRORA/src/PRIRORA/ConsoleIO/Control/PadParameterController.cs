/*
 * Wraps a boolean pad switch as a parameter controller. A private PadFunction passes the function
 * id, one name string, the auto section and a final false to the boolean function base. It is
 * relatively grouped, action-linkable and stored in snapshots; DefaultValue is a public false
 * constant that the function does not read.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.GenericControl.GenericFunctions;

namespace PRIRORA.ConsoleIO.Control {
    public sealed class PadParameterController : BoolParameterController {
        public const bool DefaultValue = false;

        [Grouping("Relative")]
        [ActionLinkable(true)]
        [Storage("Snapshot")]
        private sealed class PadFunction : BoolParameterControlBoolGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "Pad " };

            public PadFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, ConstructionOrder, autoSection, false) {
            }
        }

        public PadParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new PadFunction(functionId, autoSection)) {
        }
    }
}
