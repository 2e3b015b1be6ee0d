/*
 * Links controls to assigner functions: a specifier becomes a network function id, passed with its
 * location to the shared assigner; assigner controls can also receive a simulated switch press.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.VirtualKeyboard
{
    public static class AssignerHelpers
    {
        public static void AssignControlToFunction(
            AssignableControl control, AssignerFunctionSpecifier functionSpecifier)
        {
            // A null specifier leaves the control unassigned.
            if (functionSpecifier == null)
                return;

            NetworkFunctionId networkFunctionId =
                functionSpecifier.ToNetworkFunctionId();
            AssignerLib.Assigner.TheAssigner.AssignById(control, (FunctionId)networkFunctionId,
                networkFunctionId.Location);
        }

        public static void InjectSwitchPressInputToAssignerControl(AssignerControl assignerControl)
        {
            // Release follows press so the control gets a complete press-and-release pair.
            assignerControl.Send(SwitchValueEventArgs.Press);
            assignerControl.Send(SwitchValueEventArgs.Release);
        }
    }
}
