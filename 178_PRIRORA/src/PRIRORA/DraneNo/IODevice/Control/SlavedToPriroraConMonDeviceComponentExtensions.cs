namespace PRIRORA.DraneNo.IODevice.Control
{
    using System.Linq;

    using PRIRORA.WelveZo.Device;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// This class contains some common operations needed by ConMon slave components.
    /// </summary>
    public class SlavedToPriroraConMonDeviceComponentExtensions
    {
        #region Construction

        /// <summary>
        /// Private so the only instance is the one held by Instance.
        /// </summary>
        private SlavedToPriroraConMonDeviceComponentExtensions()
        {
        }

        /// <summary>
        /// Lazy gives thread-safe creation on first use of Instance, so the singleton is never
        /// built twice.
        /// </summary>
        private static readonly System.Lazy<SlavedToPriroraConMonDeviceComponentExtensions> instance =
            new System.Lazy<SlavedToPriroraConMonDeviceComponentExtensions>(() => new SlavedToPriroraConMonDeviceComponentExtensions());

        /// <summary>
        /// Gets the singleton.
        /// </summary>
        public static SlavedToPriroraConMonDeviceComponentExtensions Instance
        {
            get { return instance.Value; }
        }

        #endregion

        #region Gets

        /// <summary>
        /// Gets the current native value, if there is one.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="valueManager">The value manager.</param>
        /// <param name="result">The value, if it exists.</param>
        /// <returns><c>True</c> if the value exists and was retrieved.</returns>
        public bool GetCurrentNativeValue<T>(IConMonValueManager valueManager, out T result)
        {
            // A parameter without a value manager has no received state; this reports "no value"
            // instead of throwing.
            if (valueManager == null)
            {
                result = default(T);
                return false;
            }
            // Returns false and leaves result at its default when nothing has been received yet.
            return valueManager.GetLastReceivedState(out result);
        }

        #endregion

        #region Boolean

        /// <summary>
        /// Determines whether a received value should be propagated.
        /// </summary>
        /// <typeparam name="TNativeValue">The type of the native value.</typeparam>
        /// <typeparam name="TFormattedValue">The type of the formatted value.</typeparam>
        /// <param name="nativeValue">The native value.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns><c>True</c> if the received value should be propagated, <c>false</c> otherwise.</returns>
        public bool ShouldPropagateReceivedNativeValue<TNativeValue, TFormattedValue>(TNativeValue nativeValue, DeviceParameter<TNativeValue, TFormattedValue> parameter)
        {
            TFormattedValue formattedValue;
            // A value that cannot be converted is never propagated, whatever the value manager
            // would say.
            if (!parameter.ConvertNativeValueToFormattedValue(nativeValue, out formattedValue))
            {
                return false;
            }

            // Parameters that do not support a value manager, or have none attached yet, propagate
            // every convertible value; only an attached manager can reject one.
            var supportsConMonValueManager = parameter as ISupportsConMonValueManager;
            return
                supportsConMonValueManager == null
                ||
                supportsConMonValueManager.ConMonValueManager == null
                ||
                supportsConMonValueManager.ConMonValueManager.ShouldApplyReceivedState(formattedValue);
        }

        /// <summary>
        /// Gets a value indicating whether the current requested parameter value (if any) is from the dependency thread.
        /// </summary>
        /// <param name="valueManager">The value manager.</param>
        /// <param name="trace">The trace.</param>
        /// <returns><c>True</c> if the current requested parameter value (if any) is from the dependency thread.</returns>
        public bool GetCurrentRequestedValueIsFromDependencyThread(
            IConMonValueManager valueManager,
            SeverityTraceSource trace = null)
        {
            // Without a value manager no request can have come from the dependency thread.
            if (valueManager == null)
            {
                return false;
            }

            if (trace != null)
            {
                trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    string.Format(
                        "{0}: LastRequestThreadId = {1}; ReceivedStateDependencyThreadId = {2}",
                        "GetCurrentRequestedValueIsFromDependencyThread",
                        valueManager.LastRequestThreadId,
                        valueManager.ReceivedStateDependencyThreadId));
            }

            // HasValue is checked first so two missing thread ids (both null) do not count as a
            // match.
            return
                valueManager.ReceivedStateDependencyThreadId.HasValue
                &&
                (valueManager.ReceivedStateDependencyThreadId == valueManager.LastRequestThreadId);
        }

        #endregion

        #region Sets

        /// <summary>
        /// Sets a value in the host.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="parameterValueForHost">The properties of the parameter for which the value should be set.</param>
        /// <param name="pushOutState">Value indicating whether to push out the state.</param>
        /// <returns><c>True</c> if the state can be transmitted, <c>false</c> otherwise.</returns>
        public bool SetValueInHost<T>(ParameterValueForHost<T> parameterValueForHost, bool pushOutState = true)
        {
            var parameter = parameterValueForHost.Parameter;
            var valueManager = parameterValueForHost.ValueManager;
            var formattedValue = parameterValueForHost.FormattedValue;
            // Only a parameter with the PropagateOnlyAlreadySetValue propagation policy asks for slave handling; a null
            // parameter is treated as not slaved. A null value manager makes the set fail with
            // false.
            return valueManager?.RequestSetState(formattedValue, parameter != null && parameter.PropagationPolicy == IONet.PropagationPolicy.PropagateOnlyAlreadySetValue, pushOutState) ?? false;
        }

        /// <summary>
        /// Sets a value in the host.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="parameter">The parameter.</param>
        /// <param name="valueManager">The value manager.</param>
        /// <param name="formattedValue">The parameter value.</param>
        /// <returns><c>True</c> if the state can be transmitted, <c>false</c> otherwise.</returns>
        public bool SetValueInHost<T>(DeviceParameter parameter, IConMonValueManager valueManager, T formattedValue)
        {
            // A single set pushes its state out at once, unlike the bulk path.
            return SetValueInHost(
                new ParameterValueForHost<T> { Parameter = parameter, ValueManager = valueManager, FormattedValue = formattedValue },
                true);
        }

        /// <summary>
        /// Sets a bulk of states in a device.
        /// </summary>
        /// <typeparam name="T">The type of value.</typeparam>
        /// <param name="valuesBySlave">The values by device and parameter.</param>
        /// <returns><c>True</c> if pushed out state succeeds, <c>False</c> otherwise.</returns>
        public bool SetValuesInHost<T>(System.Collections.Generic.IEnumerable<ParameterValueForHost<T>> valuesBySlave)
        {
            PriroraAssert.Assert(valuesBySlave != null);
            // Collects only the sets that succeeded and whose manager is a
            // PriroraConMonDeviceComponent, so they can be pushed out together.
            var fullyAddedSlaveParameters =
                new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<PriroraConMonDeviceComponent, object>>();
            foreach (var valueBySlave in valuesBySlave)
            {
                var valueManager = valueBySlave.ValueManager;
                var formattedValue = valueBySlave.FormattedValue;
                // pushOutState is false here so each value is only requested; the push happens
                // once, in bulk, below.
                if (SetValueInHost(valueBySlave, false))
                {
                    var priroraConMon = valueManager as PriroraConMonDeviceComponent;
                    if (priroraConMon != null)
                    {
                        fullyAddedSlaveParameters.Add(new System.Collections.Generic.KeyValuePair<PriroraConMonDeviceComponent, object>(priroraConMon, formattedValue));
                    }
                }
            }

            // An empty list returns false without pushing. The first entry's component pushes the
            // whole list, including values held by other components.
            return
                fullyAddedSlaveParameters.Any()
                &&
                fullyAddedSlaveParameters.First().Key.PushOutStates(fullyAddedSlaveParameters);
        }
        #endregion
    }
}
