/*
 * Links a user switch named EmberPlusNodeHide plus the suffix to the hidden flag of one Ember+
 * service node. The switch starts false and has no storage or grouping. Changing the switch pushes
 * the flag to the service through UpdateHardware. Hidden changes made on the service side come
 * back through the registered event and update the switch.
 */
using PRIRORA.EmberPlus;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace TempestEmberPlus
{
    class EmberPlusNodeHideFunction : BoolGenericFunction
    {
        private readonly ushort serviceId;
        private readonly ushort[] nodePath;

        private static readonly string[] labels = { "EPNH", "EmberPlus Node Hide" };
        private static readonly BoolValueEventArgs defaultValue = BoolValueEventArgs.False;

        public EmberPlusNodeHideFunction(ushort serviceId, ushort[] nodePath, string suffix)
            : base(defaultValue, false)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(suffix), "Suffix is invalid");

            this.serviceId = serviceId;
            this.nodePath = nodePath;

            SetFunctions(
                new SwitchGenericAssignerFunction("EmberPlusNodeHide." + suffix, AssignerRegularity.User, 0, 0, labels, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this)
            );

            EmberPlusServiceManager.Instance.RegisterForSeviceNodeHiddenEvent(serviceId, nodePath, OnNodeHiddenChanged);
        }

        protected override void UpdateHardware() { EmberPlusServiceManager.Instance.UpdateServiceNodeHidden(serviceId, nodePath, CurrentBoolValue.BoolValue); }

        private void OnNodeHiddenChanged(object sender, BoolValueEventArgs e)
        {
            // Only a differing value is applied, so a change this function pushed itself is not
            // set a second time.
            if (!e.Equals(CurrentBoolValue))
            {
                SetValue(e, false);
            }
        }
    }
}
