/*
 * Holds a per-device boolean that starts as false. The value can be set from code through
 * SetPublishingSnmp, or through a switch assigner reachable under several names, with console
 * storage and no grouping.
 */
namespace DraneNo.IODevice.GenericControl
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;

    internal class IsDevicePublishingSnmpFunction : BoolGenericFunction
    {
        /// <summary>
        /// Any of these names can identify the switch that assigns the value.
        /// </summary>
        private static readonly string[] switchNames =
        {
            "SNMP",
            "I/O SNMP",
            "Enable Device"
        };

        private static readonly BoolValueEventArgs defaultValue = BoolValueEventArgs.False;
        private static readonly AssignerRegularity regularity = AssignerRegularity.SetAndClearFullUpdate;

        public IsDevicePublishingSnmpFunction(int index)
            : base(defaultValue, false)
        {
            this.SetFunctions(
                new SwitchGenericAssignerFunction("IsDevicePublishingSnmp", regularity, index, 0, switchNames, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        public void SetPublishingSnmp(bool isPublishing)
        {
            // Maps the bool onto the shared True/False event args instances.
            this.SetValue(isPublishing ? BoolValueEventArgs.True : BoolValueEventArgs.False, false, default(FunctionNewValueOrigin));
        }

        protected override void UpdateHardware()
        {
            return;
        }
    }
}
