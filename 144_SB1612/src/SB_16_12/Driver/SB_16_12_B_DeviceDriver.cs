namespace SB_16_12.Driver
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IODevice.Control;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.SB_16_12;
    using PRIRORA.SB_16_12.Annotations;
    using PRIRORA.SB_16_12.Driver;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.DraneNo.IODevice.Ownership;
    using PRIRORA.DraneNo.IODevice.Ownership.Control;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Class representing Software-Defined Device &quot;SB 16.12 B&quot;.
    /// </summary>
    [DeviceContracts]
    [DeviceClassification("SB 16.12 B", false)]
    [SB_16_12_Specification(
        16,
        0,
        0,
        0,
        0,
        0,
        0,
        ImplementsPriroraConMonProtocol=true)]
    internal sealed class SB_16_12_B_DeviceDriver: SB_16_12_DeviceDriver
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the
        /// <see cref="SB_16_12_B_DeviceDriver"/> class.
        /// </summary>
        /// <param name="host">The <see cref="IHostsDevices"/> host of
        /// this instance.</param>
        /// <param name="indexOnHost">Unique ID of this device.</param>
        public SB_16_12_B_DeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        #endregion
        #region Non-public class fields

        /// <summary>
        /// The trace names use "SB_16_12_B_DeviceDriver", so logs from this variant stay separate
        /// from those of the A driver.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver(info)", SourceLevels.Information);

        #endregion
        #region Non-public fields

        /// <summary>
        /// Attached after the base IO in AttachDeviceParameters, and null entries are skipped.
        /// </summary>
        private List<DeviceParameter> extraParameters;
        /// <summary>
        /// This field is never returned, because GetPriroraConMonDeviceParametersBuilder always returns
        /// null for this variant.
        /// </summary>
        private IBuildsPriroraConMonDeviceParameters priroraConMonParametersBuilder;
        private LogicalOrDeviceParameter anyAttentionParameter;
        private LogicalOrDeviceParameter anyOverloadParameter;
        private LocalOwnershipStateDeviceParameter localOwnershipParameter;
        private IntDeviceParameter inputSettingParameter;

        #endregion // Non-public fields
        #region Public properties

        /// <summary>
        /// Gets the <see cref="SeverityTraceSource"/> instance for this
        /// device class.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        /// <summary>
        /// Gets the <see cref="SeverityTraceSource"/> instance for
        /// informational messages about this device class.
        /// </summary>
        public override SeverityTraceSource InfoTrace
        {
            get { return infoTrace; }
        }

        /// <summary>
        /// Gets the base name of the profile, e.g. "SB_16_12.DeviceB.".
        /// </summary>
        public override string ParameterNamePrefix
        {
            get { return "SB_16_12.DeviceB."; }
        }

        #endregion // Public properties
        #region Non-public properties

        /// <summary>
        /// Gets the parameter which controls whether Audinate device features are accessible locally.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter
        {
            get
            {
                return localOwnershipParameter;
            }
        }

        #endregion // Non-public properties
        #region  Non-public methods

        /// <summary>
        /// Builds the device's own parameters (<see cref="CompensatedDeviceParameterId"/>) and its
        /// ownership. Runs before the IO is built, whose parameters take the local ownership parameter
        /// built here.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<CompensatedDeviceParameterId>(this);
            inputSettingParameter = (IntDeviceParameter)parameters[CompensatedDeviceParameterId.OperatingLevel];
            anyOverloadParameter = (LogicalOrDeviceParameter)parameters[CompensatedDeviceParameterId.AnySignalClipped];
            anyAttentionParameter = (LogicalOrDeviceParameter)parameters[CompensatedDeviceParameterId.AnyAttentionEngaged];
            localOwnershipParameter = (LocalOwnershipStateDeviceParameter)parameters[CompensatedDeviceParameterId.LocalOwnership];
            extraParameters = parameters.Values.ToList();
            extraParameters.ConfigureStatePropagationPolicy();
            m_ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<CompensatedDeviceParameterId>(
                CreateLocalOwnershipStateParameter(), new PRIRORA.IONet.Domains.Domain[0], id => parameters[id]));

            base.BuildDeviceParameters();
        }

        /// <summary>
        /// Gets the <see cref="AudioDeviceIOBuilder"/> instance for this
        /// device class.
        /// </summary>
        /// <returns>The <see cref="AudioDeviceIOBuilder"/> instance.</returns>
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            // A new builder instance is created on every call.
            return new PrimaryAnalogueIOBuilder();
        }

        /// <summary>
        /// Gets the <see cref="IBuildsPriroraConMonDeviceParameters"/> specific to
        /// this device class.
        /// </summary>
        /// <returns>Always <c>null</c>.</returns>
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            // This variant supplies no PriroraConMon parameter builder, even though its specification
            // attribute sets ImplementsPriroraConMonProtocol.
            return null;
        }

        /// <summary>
        /// Handler which should be invoked after
        /// <see cref="BuildIOParameters"/> because it may depend
        /// on outputs built there being avaialble.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            // The collection is fetched here rather than kept in a field, since this variant has
            // no handler that needs it after build.
            var collection = GetDeviceIOCollection(SubHostId.Audio);
            // The input setting is applied before the switches are gathered. Unlike the A variant,
            // there are no clear-all, recalibrate or ownership macro registrations.
            CheckSymbolAndDeleteImage(collection);
            RegisterAttentionSwitches(collection);
            BatchBuildDockingPaneAndDeleteImage(collection);

            // The base handler is called after the aggregates hold every input switch.
            base.HandleBuiltAndRegisteredIO();
        }

        /// <summary>
        /// Attaches DeviceParameters to the given host.
        /// </summary>
        /// <param name="netHost">The <see cref="Host"/>
        /// to attach to.</param>
        protected override void AttachDeviceParameters(Host netHost)
        {
            // The base attachment must come first, so the IO is attached before the extra
            // parameters.
            base.AttachDeviceParameters(netHost);

            // This comes after the Inputs and Outputs collections which are
            // built in BuildIOParameters to ensure they are attached ok.
            foreach (var param in extraParameters.WhereNotNull())
            {
                AttachParameter(param);
            }
        }

        /// <summary>
        /// Gets the <see cref="LocalOwnershipStateDeviceParameter"/> used for
        /// locking device IO.
        /// </summary>
        /// <returns>A <see cref="LocalOwnershipStateDeviceParameter"/> instance
        /// used for locking device IO, or <c>null</c> if no such parameter
        /// exists.</returns>
        protected override LocalOwnershipStateDeviceParameter CreateLocalOwnershipStateParameter()
        {
            return localOwnershipParameter;
        }

        /// <summary>
        /// Generate and Configure all Inputs devices.
        /// </summary>
        public void CheckSymbolAndDeleteImage(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);
            // The cast throws unless every input is a CompensatedInputChannelDriver, so the inputs
            // must come from the matching builder.
            foreach (var input in collection.Inputs.Cast<CompensatedInputChannelDriver>())
            {
                input.UpdateDeviceGainRange(inputSettingParameter);
            }
        }

        private void RegisterAttentionSwitches(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);
            // Here attention switches feed only the any-attention aggregate, because this variant
            // has no clear-all parameter.
            var attentionSwitches = Enumerables.Flatten(
                collection.Inputs.Cast<CompensatedInputChannelDriver>().Select(
                    input => input.MuteSwitch)).ToArray();

            anyAttentionParameter.RegisterSwitchParameters(attentionSwitches);
        }

        /// <summary>
        /// Registers the overload parameters of the inputs of the device.
        /// </summary>
        /// <param name="collection">DeviceIOCollection.</param>
        public void BatchBuildDockingPaneAndDeleteImage(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);
            // Only input overload flags are registered, since this variant's specification
            // declares no outputs. Example: 16 inputs with 2 flags each gives 32 switches.
            var overloadSwitches = collection.Inputs.Cast<CompensatedInputChannelDriver>().SelectMany(
                    input => input.SignalOverloadFlags).ToArray();

            anyOverloadParameter.RegisterSwitchParameters(overloadSwitches);
        }
        #endregion

        /// <summary>
        /// Creates instances of this device class.
        /// </summary>
        internal sealed class Factory : SB_16_12_DriverFactory<SB_16_12_B_DeviceDriver>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Factory"/> class.
            /// </summary>
            /// <param name="classification">The classification of the device class.</param>
            internal Factory(SB_16_12_B_DeviceClassification classification)
                : base(classification)
            {
            }

            /// <summary>
            /// Creates a new device instance.
            /// </summary>
            /// <param name="host">The host of the new device.</param>
            /// <param name="indexOnHost">The new device's index.</param>
            /// <returns>A new device instance.</returns>
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                // Factory used by the "SB 16.12 B" classification to create this driver.
                return new SB_16_12_B_DeviceDriver(host, indexOnHost);
            }
        }
    }
}
