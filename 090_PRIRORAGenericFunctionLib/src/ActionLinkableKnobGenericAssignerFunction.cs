/*
 * A knob assigner function over a RealGenericFunction that copies each accepted action onto its
 * linked partner's generic function. It is the knob counterpart of the enum and switch
 * action-linkable assigners.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// ActionLinkableKnobGenericAssignerFunction
    /// 
    /// A knob generic assigner function that passes each accepted action on to its linked partner.
    /// </summary>
    public class ActionLinkableKnobGenericAssignerFunction : KnobGenericAssignerFunction, IActionLinkable
    {
        /// <summary>
        /// Only some of the base knob options are exposed. Two base arguments are fixed to
        /// double.NaN, the link behaviour is fixed to Auto, and the two trailing flags are fixed to
        /// false.
        /// </summary>
        public ActionLinkableKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, RealGenericFunction genFunc, bool inverted = false, ScaleType scale = ScaleType.Linear, double travelMultiplier = 1d, DisplayUnits displayUnits = DisplayUnits.Unknown) :
            base(functionId, displayAs, legends, genFunc, inverted, scale, double.NaN, double.NaN, travelMultiplier, displayUnits, KnobGenericAssignerFunction.LinkBehaviour.Auto, false, false)
        {
        }

        public GenericAssignerFunction LinkedPartner { get; set; }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // The base knob logic computes the value and sets ignoreAction. The partner is updated
            // only when the action is accepted, and the returned value is the same either way.
            var newValue = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            if (!ignoreAction)
            {
                LinkedPartner?.GenericFunction.SetValue(newValue, false, FunctionNewValueOrigin.Unknown);
            }
            return newValue;
        }
    }
}
