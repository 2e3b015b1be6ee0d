/*
 * A string parameter whose value is stored and sent through a ConMon value manager. Native and
 * formatted values are the same string. Reads, writes and the propagation check are all delegated
 * to the shared SlavedToPriroraConMonDeviceComponentExtensions singleton, using the manager held
 * on the explicit interface property.
 */
namespace PRIRORA.DraneNo.IODevice.Control
{
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.IONet.Parameters;

    /// <summary>
    /// StringDeviceParameter is a DeviceParameter of type String.
    /// </summary>
    [ParameterType(typeof(StringParameter))]
    public sealed class StringDeviceParameter : DeviceParameter<string, string>, ISupportsConMonValueManager
    {
        /// <summary>
        /// Construction already requests the empty string through SetValue and RequestSet, before
        /// any value manager can have been assigned.
        /// </summary>
        public StringDeviceParameter(ParameterContext context) : base(context.Host)
        {
            Name = context.Name;
            SetValue(string.Empty);
        }

        #region Properties

        /// <summary>
        /// True only when a value manager is set, its dependency thread id has a value, and that id
        /// equals the thread id of the last request; a null manager gives false.
        /// </summary>
        protected override bool IsFormattedValueSetViaDependency => SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread((this as ISupportsConMonValueManager)?.ConMonValueManager);

        /// <summary>
        /// Reachable only through the interface, and null until assigned; while it is null, reads
        /// and sets through the manager report false.
        /// </summary>
        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get; set; }

        internal StringFormatSpecifier FormatSpecifier { get; set; }
        #endregion

        /// <inheritdoc />
        public override void BuildNetParameter()
        {
            NetParameter = new StringParameter(Name, this);
        }

        /// <summary>
        /// Requests to set the value of a parameter to a string.
        /// </summary>
        /// <param name="paramValue">The value to which the parameter should be set.</param>
        /// <returns><value>true</value> if the request succeeded.</returns>
        protected override bool SetValue(string paramValue)
        {
            return RequestSet(paramValue);
        }

        /// <summary>
        /// An empty string is returned, so no accepted-values text is offered.
        /// </summary>
        public override string AcceptedValues => "";

        /// <inheritdoc />
        protected override bool AreConsideredEqual(string first, string second)
        {
            // string.Equals compares ordinally and treats two nulls as equal.
            return string.Equals(first, second);
        }

        /// <summary>
        /// Identity conversion: it always succeeds, and null passes through unchanged.
        /// </summary>
        public override bool ConvertFormattedValueToNativeValue(string formattedValue, out string nativeValue)
        {
            nativeValue = formattedValue;
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(string nativeValue, out string formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }

        public override bool GetCurrentNativeValue(out string nativeValue)
        {
            // With no manager this returns false and sets nativeValue to null, the default for
            // string.
            return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(((ISupportsConMonValueManager)this).ConMonValueManager, out nativeValue);
        }

        /// <summary>
        /// Sets the value in host.
        /// </summary>
        /// <param name="formattedValue">The device parameter value to set.</param>
        /// <returns><c>true</c> if pushed out state succeeds, <c>false</c> otherwise.</returns>
        protected override bool SetValueInHost(string formattedValue)
        {
            // Sends the value together with this parameter, so the extension can take the
            // parameter's propagation policy into account; no manager means false.
            return SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(
                this,
                ((ISupportsConMonValueManager)this).ConMonValueManager,
                formattedValue);
        }

        /// <summary>
        /// The ConMon check runs first: it converts the value and asks the manager whether the
        /// received state should apply. The base rules are only consulted when that check passes.
        /// </summary>
        protected override bool ShouldPropagateReceivedNativeValue(string nativeValue, bool isValueFromBulkStatus)
        {
            if (!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }

            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }
    }
}
