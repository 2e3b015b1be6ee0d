/*
 * Links a user switch named EmberPlusServiceEnabled plus the suffix to whether an Ember+ service
 * runs. The switch defaults to true and has no storage or grouping. UpdateHardware starts the
 * service when the switch is on and stops it when it is off. Running-state changes reported by the
 * service come back through the registered event, so the switch follows starts and stops made
 * elsewhere.
 */
using PRIRORA.EmberPlus;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace TempestEmberPlus
{
    class EmberPlusServiceEnabledFunction : BoolGenericFunction
    {
        private readonly ushort serviceId;

        private static readonly string[] labels = { "EPSE", "EmberPlus Enable" };
        private static readonly BoolValueEventArgs defaultValue = BoolValueEventArgs.True;

        public EmberPlusServiceEnabledFunction(ushort serviceId, string suffix)
            : base(defaultValue, false)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(suffix), "Suffix is invalid");

            this.serviceId = serviceId;

            SetFunctions(
                new SwitchGenericAssignerFunction("EmberPlusServiceEnabled." + suffix, AssignerRegularity.User, 0, 0, labels, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this)
            );

            EmberPlusServiceManager.Instance.RegisterForSeviceRunningEvent(serviceId, OnServiceRunningChanged);
        }

        protected override void UpdateHardware()
        {
            if (CurrentBoolValue.BoolValue) { EmberPlusServiceManager.Instance.StartService(serviceId); }
            else                            { EmberPlusServiceManager.Instance.StopService(serviceId); }
        }

        private void OnServiceRunningChanged(object sender, BoolValueEventArgs e)
        {
            // Only a differing state is applied, so a start or stop this function caused is not
            // set a second time.
            if (!e.Equals(CurrentBoolValue))
            {
                SetValue(e, false);
            }
        }
    }
}
