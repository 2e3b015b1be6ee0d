/*
 * Extension methods that hand a control to the global assigner, bound either to the no-function id
 * or to a function mirroring the control's own id; both default to the local function location.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.ClientControl
{
    public static class AssignerControlExtensions
    {
        public static void AssignToNoFunction(this AssignableControl control, AssignerFunctionLocation functionLocation = AssignerFunctionLocation.Local)
        {
            AssignerLib.Assigner.TheAssigner.AssignById(control, CommonFunctionIds.NoFunctionId, functionLocation);
        }

        public static void AssignToCorrespondingFunction(this AssignableControl control,
            AssignerFunctionLocation functionLocation = AssignerFunctionLocation.Local)
        {
            ControlId controlId = control.Id;
            // The function id copies the control id's name, regularity, regular and index.
            FunctionId functionId = new FunctionId(controlId.Name, controlId.Regularity, controlId.Regular, controlId.Index);

            AssignerLib.Assigner.TheAssigner.AssignById(control, functionId, functionLocation);
        }
    }
}
