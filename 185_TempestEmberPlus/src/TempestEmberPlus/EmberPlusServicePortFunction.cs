/*
 * Links a user numeric knob named EmberPlusServicePort plus the suffix to the listening port of an
 * Ember+ service. The knob defaults to 9096, has no storage or grouping, and passes 1 and
 * ushort.MaxValue (65535) to its base as bounds. UpdateHardware sends the integer form of the
 * value to the service. Port changes reported by the service flow back through the registered
 * event.
 */
using PRIRORA.EmberPlus;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace TempestEmberPlus
{
    class EmberPlusServicePortFunction : IntRealGenericFunction
    {
        private readonly ushort serviceId;

        private static readonly string[] labels = { "EPSP", "EmberPlus Port" };
        private static readonly RealValueEventArgs defaultValue = new RealValueEventArgs(9096);

        public EmberPlusServicePortFunction(ushort serviceId, string suffix)
            : base(defaultValue, 1, ushort.MaxValue)
        {
            this.serviceId = serviceId;

            SetFunctions(
                new KnobGenericAssignerFunction("EmberPlusServicePort." + suffix, AssignerRegularity.User, 0, 0, DisplayAs.Numeric, labels, this, false, ScaleType.Linear, double.NaN, double.NaN, 1, DisplayUnits.Units, KnobGenericAssignerFunction.LinkBehaviour.None, false, false),
                new NoGenericStorage(this),
                new NoGenericGrouping(this)
            );

            EmberPlusServiceManager.Instance.RegisterForSevicePortEvent(serviceId, OnServicePortChanged);
        }

        protected override void UpdateHardware()
        {
            EmberPlusServiceManager.Instance.UpdateServicePort(serviceId, CurrentIntValue);
        }

        private void OnServicePortChanged(object sender, RealValueEventArgs e)
        {
            // The comparison uses the real value, and only a differing port is applied, so a port
            // this function just sent is not set a second time.
            if (!e.Equals(CurrentRealValue))
            {
                SetValue(e, false);
            }
        }
    }
}
