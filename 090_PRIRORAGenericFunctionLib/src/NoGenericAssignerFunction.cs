/*
 * Assigner for a function with nothing to control: it displays as no-function, marks its input and
 * output as invalid (no function, no grouping), and ignores every action. The current ungrouped
 * value is returned unchanged.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class NoGenericAssignerFunction : GenericAssignerFunction
    {
        #region Constructors

        public NoGenericAssignerFunction(FunctionId functionId, GenericFunction genFunc)
            : base(functionId, DisplayAs.NoFunction, new string[] { "NoFn" }, genFunc)
        { SetInputValidity(InputValidity.NoFunction, true); SetOutputValidity(OutputValidity.NoGrouping, true); }

        #endregion

        public NoGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, GenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), genFunc) { }

        #region Protected methods

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Always sets ignoreAction, so callers are told the action is to be ignored.
            ignoreAction = true;
            return currentUngroupedValue;
        }

        #endregion
    }
}
