/*
 * A boolean switch parameter that, like the string parameter, routes its current value, sets and
 * propagation checks through a ConMon value manager. It relies on BoolDeviceParameter for
 * everything else.
 */
namespace PRIRORA.DraneNo.IODevice.Control
{
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.IONet.Parameters;

    /// <summary>
    /// The DeviceParameter implementing a Switch.
    /// </summary>
    [ParameterType(typeof(BoolParameter))]
    public class SwitchDeviceParameter : BoolDeviceParameter, ISupportsConMonValueManager
    {
        public SwitchDeviceParameter(ParameterContext context, bool defaultValue = false) : base(context)
        {
            Name = context.Name;
            // Seeds the formatted value directly with defaultValue, which is false unless given.
            // Unlike the string parameter, this does not go through a set request.
            base.InitialiseFormattedValue(defaultValue);
        }

        #region Properties

        /// <summary>
        /// Reports a dependency-thread set only when the manager's dependency thread id exists and
        /// matches its last request thread id.
        /// </summary>
        protected override bool IsFormattedValueSetViaDependency => SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread((this as ISupportsConMonValueManager)?.ConMonValueManager);

        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get; set; }

        #endregion

        public override bool GetCurrentNativeValue(out bool nativeValue)
        {
            // Without a manager this returns false and sets nativeValue to false.
            return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(((ISupportsConMonValueManager)this).ConMonValueManager, out nativeValue);
        }

        /// <summary>
        /// Sets the value in host.
        /// </summary>
        /// <param name="formattedValue">The device parameter value to set.</param>
        /// <returns><c>true</c> if pushed out state succeeds, <c>false</c> otherwise.</returns>
        protected override bool SetValueInHost(bool formattedValue)
        {
            // The set succeeds only when a manager is assigned and accepts the request; pushing
            // out the state is requested too.
            return SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(
                this,
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                formattedValue);
        }

        /// <summary>
        /// A received value must first pass the ConMon check (conversion, then the manager's
        /// ShouldApplyReceivedState), and then the base class rules.
        /// </summary>
        protected override bool ShouldPropagateReceivedNativeValue(bool nativeValue, bool isValueFromBulkStatus)
        {
            if (!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }

            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }
    }
}
