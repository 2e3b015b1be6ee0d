/*
 * Wraps a read-only bool assigner function that passes false as the extra base-constructor
 * argument, and ignores any input the assigner delivers.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace BroadcastAudioServer
{
    internal class DisplayOnlyBoolAssignerFunction : ReadonlyBoolAssignerFunction
    {
        public DisplayOnlyBoolAssignerFunction(string functionName, AssignerRegularity functionType, int regular1To255, int regular2)
            : base(functionName, functionType, regular1To255, regular2, BoolValueEventArgs.False)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
