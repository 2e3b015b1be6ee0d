/*
 * Models a fan as a Dante device IO that exposes two read-only monitored values, a speed in RPM
 * and an on/off status. Instances come only from the nested Builder, which calls the private
 * constructor. BuildParameters creates both parameters, attaches them and stores the ConMon
 * parameters builder. Until it has run, GetPriroraConMonDeviceParametersBuilder returns null,
 * because the builder field is assigned nowhere else in this class.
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

namespace PRIRORA.DraneNo.IODevice
{
    public class FanDriver : DanteDeviceIO
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("FanDriver");
        public override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }

        protected override string ParameterNamePrefix { get { return "Tempest.Fan."; } }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return this.priroraConMonDeviceParametersBuilder;
        }

        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        /// <summary>
        /// The constructor is private, so the nested Builder is the only way to create a FanDriver;
        /// it passes the slot and number through unchanged.
        /// </summary>
        private FanDriver(Slot deviceIOCollection, int path) : base(new DeviceIODomainsBuilder(deviceIOCollection, path,
                1, IoStyle.System, Signals.Control, 1u, null, null))
        {
        }

        /// <summary>
        /// Maps each fan parameter id to the factory type that creates it: SpeedRpm uses an integer
        /// factory and Status a switch factory.
        /// </summary>
        internal sealed class FanParameterFactoryLookup : ParameterFactoryLookup<FanParameterId>
        {
            private static readonly Dictionary<FanParameterId, Type> parameterFactories = new Dictionary<FanParameterId, Type>
            {
                { FanParameterId.SpeedRpm, typeof(IntParameterFactory) },
                { FanParameterId.Status, typeof(SwitchParameterFactory) }
            };

            protected override Dictionary<FanParameterId, Type> ParameterFactories { get { return parameterFactories; } }
        }

        public sealed class Builder : SourceDeviceIOBuilder<FanDriver>
        {
            protected override FanDriver BuildOne(Slot slot, int number)
            {
                return new FanDriver(slot, number);
            }
        }

        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // A single empty action history is shared by both ConMon parameters built below.
            VersionedActionHistory monitoringData = new VersionedActionHistory(Enumerable.Empty<ISpecifiesVersionedAction>());

            var deviceParameters = new List<DeviceParameter>();
            var priroraConMonParameters = new List<PriroraConMonDeviceParameter>();

            // The SpeedRpm parameter will be readonly.
            var speedParameter = new IntDeviceParameter(this.BuildDeviceParameterContext("SpeedRpm"), null);
            deviceParameters.Add(speedParameter);
            // Marking the parameter read-only through this device keeps speed as a reported value
            // that cannot be set from outside.
            speedParameter.UpdateReadOnly(this, state: true);
            priroraConMonParameters.Add(this.BuildPriroraConMonParameter(ParameterId.FanSpeed, speedParameter, monitoringData));

            var statusParameter = new SwitchDeviceParameter(this.BuildDeviceParameterContext("Status"));
            deviceParameters.Add(statusParameter);
            statusParameter.UpdateReadOnly(this, state: true);
            priroraConMonParameters.Add(this.BuildPriroraConMonParameter(ParameterId.FanStatus, statusParameter, monitoringData));

            // The propagation policy is configured on the complete list before attaching, so both
            // the speed and status parameters receive it.
            deviceParameters.ConfigureStatePropagationPolicy();
            AttachParameters(deviceParameters.ToArray());

            // Wraps both ConMon parameters, in the order speed then status, as the result that
            // GetPriroraConMonDeviceParametersBuilder returns from now on.
            this.priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceParametersProvider(priroraConMonParameters);
        }
    }
}
