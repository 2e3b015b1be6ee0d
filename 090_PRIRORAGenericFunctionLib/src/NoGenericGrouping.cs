using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Provides a <see cref="GenericGrouping"/>-derived class that adds no functionality to the <see cref="GenericFunction"/>.
    /// </summary>
    public class NoGenericGrouping : GenericGrouping
    {
        /// <summary>
        /// Constructs an instance for the specified <see cref="GenericFunction"/>.
        /// </summary>
        public NoGenericGrouping(GenericFunction genericFunction) : base(genericFunction)
        { }

        /// <summary>
        /// Returns the same value.
        /// </summary>
        public override ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true) => desiredDisplayVal;

        /// <summary>
        /// Ungrouped value is same as output value, so just call <see cref="GenericFunction.ApplyDisplayValue"/>.
        /// </summary>
        public override void ProcessGrouping(ValueEventArgs ungroupedVal) => GenericFunction.ApplyDisplayValue(ungroupedVal);

        /// <summary>
        /// Returns the same value.
        /// </summary>
        public override ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal) => displayVal;
    }
}
