/*
 * Sets up a device IO driver whose only parameter is a read-only switch called Status. The nested
 * Builder creates instances through the private constructor. BuildParameters fills in the state:
 * it creates the Status parameter, indexes it by ID, makes it read-only, wraps it for monitoring,
 * applies state propagation, attaches it to the base class, and then stores the monitoring
 * builder. Until BuildParameters runs, ParametersById, GetDeviceParameter and
 * GetPriroraConMonDeviceParametersBuilder all return null.
 */
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{
    public class PsuDriver : DanteDeviceIO
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("PsuDriver");
        public override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }

        /// <summary>
        /// Used for conditional access to device parameters.
        /// </summary>
        public EnumeratedParametersCollection<PsuParameterId> ParametersById
        {
            get { return this.parametersById; }
            private set
            {
                this.parametersById = value;
            }
        }

        /// <summary>
        /// Gets a device parameter by parameter ID from the local device.
        /// </summary>
        /// <typeparam name="TDeviceParameter">The expected type of the device parameter being sought.</typeparam>
        /// <param name="parameterId">The ID of the device parameter being sought.</param>
        /// <returns>The required device parameter if present, otherwise null.</returns>
        public TDeviceParameter GetDeviceParameter<TDeviceParameter>(PsuParameterId parameterId)
            where TDeviceParameter: DeviceParameter
        {
            // The null-conditional gives null when BuildParameters has not yet set the collection.
            // The `as` cast also gives null when the stored parameter is not of the requested
            // type, for example asking for Status as anything other than a switch parameter or one
            // of its base types.
            return this.ParametersById?.TryGetValueOrDefault(parameterId) as TDeviceParameter;
        }

        protected override string ParameterNamePrefix { get { return "Tempest.Psu."; } }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return this.priroraConMonDeviceParametersBuilder;
        }

        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;
        private EnumeratedParametersCollection<PsuParameterId> parametersById;

        /// <summary>
        /// Only the slot and path vary per instance; every other domain argument is fixed. Because
        /// the constructor is private, instances can only come from the nested Builder.
        /// </summary>
        private PsuDriver(Slot deviceIOCollection, int path) : base(new DeviceIODomainsBuilder(deviceIOCollection, path,
                1, IoStyle.System, Signals.Control, 1u, null, null))
        {
        }

        internal sealed class PsuParameterFactoryLookup : ParameterFactoryLookup<PsuParameterId>
        {
            /// <summary>
            /// This static map is shared by every lookup instance. Status is its only key, so other
            /// PsuParameterId values have no factory type here.
            /// </summary>
            private static readonly Dictionary<PsuParameterId, Type> parameterFactories = new Dictionary<PsuParameterId, Type>
            {
                { PsuParameterId.Status, typeof(SwitchParameterFactory) }
            };

            protected override Dictionary<PsuParameterId, Type> ParameterFactories { get { return parameterFactories; } }
        }

        public sealed class Builder : SourceDeviceIOBuilder<PsuDriver>
        {
            protected override PsuDriver BuildOne(Slot slot, int number)
            {
                // This simply forwards the slot and number to the private constructor.
                return new PsuDriver(slot, number);
            }
        }

        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // The monitoring history starts with no versioned actions.
            VersionedActionHistory monitoringData = new VersionedActionHistory(Enumerable.Empty<ISpecifiesVersionedAction>());

            var deviceParameters = new List<DeviceParameter>();
            var priroraConMonParameters = new List<PriroraConMonDeviceParameter>();

            var statusParameter = new SwitchDeviceParameter(this.BuildDeviceParameterContext("Status"));
            deviceParameters.Add(statusParameter);
            // This replaces any earlier collection, so a repeated call drops the old Status
            // parameter from the ID lookup.
            this.ParametersById = new EnumeratedParametersCollection<PsuParameterId>(new Dictionary<PsuParameterId, DeviceParameter> { { PsuParameterId.Status, statusParameter } });
            // The state is set to true, so the status is locked against writes.
            statusParameter.UpdateReadOnly(this, state: true);
            priroraConMonParameters.Add(this.BuildPriroraConMonParameter(ParameterId.PsuStatus, statusParameter, monitoringData));

            // The policy is applied only after the list is complete, so it covers every parameter
            // before they are attached.
            deviceParameters.ConfigureStatePropagationPolicy();
            AttachParameters(deviceParameters.ToArray());

            // This is assigned last; until then the builder getter returns null.
            this.priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceParametersProvider(priroraConMonParameters);
        }
    }
}
