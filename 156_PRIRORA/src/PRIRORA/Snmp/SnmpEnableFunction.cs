using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;


namespace PRIRORA.Snmp
{
    /// <summary>
    /// Implements Snmp Enable Function class.
    /// </summary>
    public class SnmpEnableFunction : BoolGenericFunction
    {
        /// <summary>
        /// SNMP starts off when no stored value exists.
        /// </summary>
        private static readonly BoolValueEventArgs defaultValue = new BoolValueEventArgs(false);

        private static readonly string[] legends = { "Enbl", "Snmp Enabled" };

        public SnmpEnableFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(defaultValue, false)
        {
            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this), new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));

            // On hardware without SNMP support the value is forced off and the assigner is marked
            // invalid, so it stays disabled regardless of stored settings.
            if (!ProcessUtil.SupportsSnmp)
            {
                SetValue(BoolValueEventArgs.False, false, FunctionNewValueOrigin.Downstream);
                ((DisableableAssignerFunction)GenericAssignerFunction).SetValidity(false);
            }
        }

        /// <summary>
        /// Calls ForceLoad on the storage, to be called after all settings loaded so that the values persist.
        /// </summary>
        /// <remarks>This is a little hacky as we expose the storage with cast - only generating functions should ever) use it with this pattern.</remarks>
        public void ForceLoad()
        {
            (this.GenericStorage as ConsoleStorageGenericStorage)?.ForceLoad();
        }

        /// <remarks>Hardware updating is done at a higher level, so nothing to do here.</remarks>
        protected override void UpdateHardware()
        {
        }
    }
}
