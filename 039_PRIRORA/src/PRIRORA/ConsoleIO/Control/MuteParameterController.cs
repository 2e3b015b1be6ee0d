/*
 * Wraps a boolean mute switch as a parameter controller. A private MuteFunction passes the
 * function id, its two name strings, the auto section and a final false to the boolean function
 * base. It is relatively grouped and action-linkable, but it is marked with storage None rather
 * than Snapshot.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.GenericControl.GenericFunctions;

namespace PRIRORA.ConsoleIO.Control {
    public class MuteParameterController : BoolParameterController {
        [Grouping("Relative")]
        [ActionLinkable(true)]
        [Storage("None")]
        private sealed class MuteFunction : BoolParameterControlBoolGenericFunction {
            private static readonly string[] ConstructionOrder = new string[] { "Mute", "Mute" };

            public MuteFunction(FunctionId functionId, AutoSection autoSection)
                : base(functionId, ConstructionOrder, autoSection, false) {
            }
        }

        public MuteParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new MuteFunction(functionId, autoSection)) {
        }
    }
}
