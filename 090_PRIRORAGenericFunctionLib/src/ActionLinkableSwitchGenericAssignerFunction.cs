/*
 * A switch assigner function that forwards each non-ignored value from its base AssignerAction to
 * the generic function of the partner set by ActionLink.LinkWith.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// ActionLinkableSwitchGenericAssignerFunction
    /// 
    /// A switch generic assigner function that passes each accepted action on to its linked partner.
    /// </summary>
    public class ActionLinkableSwitchGenericAssignerFunction : SwitchGenericAssignerFunction, IActionLinkable
    {
        public ActionLinkableSwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc) :
            base(functionId, legends, genFunc)
        {
        }

        public GenericAssignerFunction LinkedPartner { get; set; }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            var newValue = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            if (!ignoreAction)
            {
                // Once Unlink has cleared the partner, the null-conditional skips forwarding and
                // only the normal switch behaviour remains.
                LinkedPartner?.GenericFunction.SetValue(newValue, false, FunctionNewValueOrigin.Unknown);
            }
            return newValue;
        }
    }
}
