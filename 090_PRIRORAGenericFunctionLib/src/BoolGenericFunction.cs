/*
 * Base for generic functions that hold a boolean value. It exposes the current value and the local
 * value before grouping as typed results.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class BoolGenericFunction : GenericFunction
    {
        protected BoolGenericFunction(BoolValueEventArgs initValue, bool excludeFromLinking = false) : base(initValue, excludeFromLinking)
        {
        }

        public BoolValueEventArgs CurrentBoolValue => (BoolValueEventArgs)CurrentValue;
        public bool LocallyOnWithoutGrouping => ((BoolValueEventArgs)CurrentUngroupedValue).BoolValue;
    }
}
