/*
 * An enum assigner function that first lets its base AssignerAction produce a value. When that
 * action is not ignored, it pushes the same value into its linked partner's generic function, so a
 * pair made by ActionLink.LinkWith moves together.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// ActionLinkableEnumGenericAssignerFunction
    /// 
    /// An enum generic assigner function that passes each accepted action on to its linked partner.
    /// </summary>
    public class ActionLinkableEnumGenericAssignerFunction<TEnum> : EnumGenericAssignerFunction<TEnum>, IActionLinkable where TEnum : struct
    {
        public ActionLinkableEnumGenericAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.BargraphOrEnum) :
            base(functionId, legends, genFunc, displayAs)
        {
        }

        public GenericAssignerFunction LinkedPartner { get; set; }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            var newValue = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            if (!ignoreAction)
            {
                // Nothing is sent while no partner is linked. The value reaches the partner
                // through its GenericFunction.SetValue, not through the partner's own
                // AssignerAction.
                LinkedPartner?.GenericFunction.SetValue(newValue, false, FunctionNewValueOrigin.Unknown);
            }
            return newValue;
        }
    }
}
