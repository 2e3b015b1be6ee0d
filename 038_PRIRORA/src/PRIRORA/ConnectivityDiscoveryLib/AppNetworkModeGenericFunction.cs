using System;

using PRIRORA.DraneNo;

using PRIRORA.GenericFunctionLib;

using PRIRORA.NetworkTypes;

using PRIRORA.TempestUtils;

using PRIRORA.UtilsLib;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    using GenericFunction = PRIRORA.GenericFunctionLib.GenericFunction;

    public class AppNetworkModeGenericFunction : GenericFunction
    {
        /// <summary>
        /// Exposes this function under the command names "CMde" and "AppMode" as a drop list,
        /// alongside NoGenericStorage and NoGenericGrouping.
        /// </summary>
        public AppNetworkModeGenericFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initValue) : base(initValue, false) =>
            SetFunctions(new AppNetworkModeAssignerFunction(name, regularity, regular, index, DisplayAs.DropList, new[] { "CMde", "AppMode" }, this), new NoGenericStorage(this), new NoGenericGrouping(this));

        /// <summary>
        /// Returns null when the current value is not an AppNetworkModeValueEventArgs, because the
        /// read uses an 'as' cast.
        /// </summary>
        public AppNetworkModeValueEventArgs ModeValue
        {
            get => CurrentValue as AppNetworkModeValueEventArgs;
            set => SetValue(value, false);
        }

        /// <summary>
        /// Left empty: changing this value drives no hardware.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        private class AppNetworkModeAssignerFunction : GenericAssignerFunction
        {
            public AppNetworkModeAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, string[] commandNames,
                GenericFunction function, DisplayUnits displayUnits = DisplayUnits.Enum) :
                base(name, regularity, regular, index, displayAs, commandNames, function, displayUnits)
            {
            }

            public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal,
                out bool ignoreAction)
            {
                ignoreAction = false;
                // Returns a new copy of Mode and ConnectionIndex, so the result never shares the
                // incoming instance. Any other argument type throws. ignoreAction is always false.
                return linkedRawInputVal is AppNetworkModeValueEventArgs linkedRawInput
                    ? new AppNetworkModeValueEventArgs { Mode = linkedRawInput.Mode, ConnectionIndex = linkedRawInput.ConnectionIndex }
                    : throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "linkedRawInputVal is not a AppNetworkModeValueEventArgs");
            }
        }
    }
}
