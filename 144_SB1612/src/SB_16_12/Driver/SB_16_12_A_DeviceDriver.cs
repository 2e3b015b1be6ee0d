#pragma warning disable 1591

namespace SB_16_12.Driver
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using DanteFacade;
    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.IODevice.Snapshotting;
    using PRIRORA.IONet.Domains;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.SB_16_12;
    using PRIRORA.SB_16_12.Annotations;
    using PRIRORA.SB_16_12.Driver;
    using PRIRORA.DanteDotNet.Routing;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Ownership;
    using PRIRORA.DraneNo.IODevice.Ownership.Control;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.DraneNo.IODevice.Snapshotting;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Class representing Software-Defined Device &quot;SB 16.12&quot;.
    /// </summary>
    [DeviceContracts]
    [DeviceClassification("SB 16.12", false)]
    [SB_16_12_Specification(
        16,
        8,
        0,
        0,
        4,
        4,
        2,
        ImplementsPriroraConMonProtocol = true)]
    internal sealed class SB_16_12_A_DeviceDriver: SB_16_12_DeviceDriver, IHasRecalibrateAllParameter
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the
        /// <see cref="SB_16_12_A_DeviceDriver"/> class.
        /// </summary>
        /// <param name="host">The <see cref="IHostsDevices"/> host
        /// of this instance.</param>
        /// <param name="indexOnHost">Unique ID of this device.</param>
        public SB_16_12_A_DeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        #endregion // Constructors
        #region Non-public class fields

        /// <summary>
        /// The trace source names carry the "SB_16_12_A_DeviceDriver" class name, so log filters and
        /// listeners configured by that name keep working for this device.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver(info)", SourceLevels.Information);

        #endregion // Non-public class fields
        #region Non-public instance fields

        /// <summary>
        /// Set in BuildIOParameters and read later by the IO handlers, so those handlers must not
        /// run before BuildIOParameters has completed.
        /// </summary>
        private DeviceIOCollection ioCollection;
        /// <summary>
        /// These parameters are attached after the base IO parameters in AttachDeviceParameters,
        /// and null entries are skipped there.
        /// </summary>
        private List<DeviceParameter> extraParameters;
        private IBuildsPriroraConMonDeviceParameters priroraConMonParametersBuilder;
        /// <summary>
        /// When this is null, TakeSnapshotOfDeviceParameters returns null and
        /// ApplySnapshotToDeviceParameters does nothing.
        /// </summary>
        private EnumeratedParametersCollection<DeviceParameterId> enumeratedParameters;
        private LogicalOrDeviceParameter anyAttentionParameter;
        private LogicalOrDeviceParameter anyOverloadParameter;
        private MultiSwitchStateDeviceParameter clearAllAttentionParameter;
        /// <summary>
        /// The set of registered switches is rebuilt whenever any input mode changes, so a
        /// reference held to an earlier switch list can go stale.
        /// </summary>
        private MultiSwitchStateDeviceParameter recalibrateAllParameter;
        private ComparisonDeviceParameter comparisonParameter;
        private OwnershipMacroDeviceParameter firstOwnershipMacroParameter;
        private OwnershipMacroDeviceParameter secondOwnershipMacroParameter;
        private OwnershipMacroDeviceParameter thirdOwnershipMacroParameter;
        private LocalOwnershipStateDeviceParameter localOwnershipParameter;
        private IntDeviceParameter inputSettingParameter;
        /// <summary>
        /// Replaced each time HandleRoutingDeviceChanged runs while a routing host is present, and
        /// kept unchanged while the host is null.
        /// </summary>
        private RoutingDevice routingDevice;
        private DeviceSampleRateHandler sampleRateHandler;

        #endregion // Non-public instance fields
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
        /// Gets the base name of the profile, e.g. "SB_16_12.DeviceA.".
        /// </summary>
        public override string ParameterNamePrefix
        {
            get { return "SB_16_12.DeviceA."; }
        }

        #endregion // Public properties
        #region Non-public properties

        /// <summary>
        /// Gets the parameter which controls whether Audinate device features
        /// are accessible locally.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter
        {
            get
            {
                return localOwnershipParameter;
            }
        }

        #endregion // Non-public properties
        #region IHasRecalibrateAllParameter members

        /// <summary>
        /// Gets the &quot;recalibrate all&quot; parameter.
        /// </summary>
        public MultiSwitchStateDeviceParameter RecalibrateAllParameter
        {
            get
            {
                return recalibrateAllParameter;
            }
        }

        #endregion // IHasRecalibrateAllParameter members
        #region Public methods

        /// <summary>
        /// Gets the &quot;clear all&quot; parameter corresponding with
        /// all actor parameters of the device.
        /// </summary>
        /// <returns>The &quot;clear all&quot; actor.</returns>
        public override DeviceParameter GetClearAllAttentionDeviceParameter()
        {
            return clearAllAttentionParameter;
        }

        #endregion // Public methods
        #region Non-public methods

        /// <summary>
        /// Gets the <see cref="AudioDeviceIOBuilder"/> instance for this
        /// device class.
        /// </summary>
        /// <returns>The <see cref="AudioDeviceIOBuilder"/> instance.</returns>
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            // A new builder is created on every call, so no builder state is shared between calls.
            return new SecondaryAnalogueIOBuilder();
        }

        /// <summary>
        /// Handler which should be invoked when the latest <see cref="RoutingDevice"/>
        /// instance changes.
        /// </summary>
        protected override void HandleRoutingDeviceChanged()
        {
            // Unsubscribe from the previous handler before picking up a new one, so that repeated
            // routing changes never leave a handler subscribed twice.
            if (sampleRateHandler != null)
            {
                sampleRateHandler.StatusChanged -= HandleStatusChanged;
            }

            // When there is no routing host, the old handler reference is kept and is subscribed
            // again below.
            if (DanteRoutingDeviceHost != null)
            {
                routingDevice = DanteRoutingDeviceHost.RoutingDevice;
                sampleRateHandler = DanteRoutingDeviceHost.RoutingDevice.SampleRateHandler;
            }

            if (sampleRateHandler != null)
            {
                sampleRateHandler.StatusChanged += HandleStatusChanged;
            }

            // The base handler runs last, so it already sees the updated routingDevice and
            // sampleRateHandler.
            base.HandleRoutingDeviceChanged();
        }

        /// <summary>
        /// Handler for changes in the sample rate status.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event-specific arguments.</param>
        private void HandleStatusChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Gets the <see cref="IBuildsPriroraConMonDeviceParameters"/> specific to
        /// this device class.
        /// </summary>
        /// <returns>The <see cref="IBuildsPriroraConMonDeviceParameters"/> specific to
        /// this device class.</returns>
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonParametersBuilder;
        }

        /// <summary>
        /// Handler which should be invoked after
        /// <see cref="BuildIOParameters"/> because it may depend
        /// on outputs built there being avaialble.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            // Order matters here. The input setting is pushed to the inputs first, and then their
            // attention, mode and overload switches are registered on the aggregate parameters.
            CheckSymbolAndDeleteImage(ioCollection);
            RegisterAttentionSwitches(ioCollection);
            RegisterInputModeHandlers();
            BatchBuildDockingPaneAndDeleteImage(ioCollection);

            // Null ownership macros are filtered out, so an unbuilt macro is never passed to the
            // domain calls below.
            var parameters = new[]
            {
                firstOwnershipMacroParameter,
                secondOwnershipMacroParameter,
                thirdOwnershipMacroParameter
            }.WhereNotNull().ToArray();
            // The same macro set is applied once for each of the two domains.
            OwnershipMacroExtensions.RegisterDomainOwnershipContexts(this, parameters, DomainId.AnalogueInputChannel);
            OwnershipMacroExtensions.RegisterDomainOwnershipContexts(this, parameters, DomainId.DigitalInputChannel);

            // The base handler is called only after all switches are registered, so anything it
            // triggers sees complete aggregates.
            base.HandleBuiltAndRegisteredIO();
        }

        /// <summary>
        /// Builds the device's own parameters (<see cref="DeviceParameterId"/>) and its ownership of
        /// those subject to it. Runs before the IO is built, whose parameters take the local ownership
        /// parameter built here.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
            enumeratedParameters = ParameterRangeBuilder.Instance.BuildParameters<DeviceParameterId>(this);
            inputSettingParameter = (IntDeviceParameter)enumeratedParameters[DeviceParameterId.OperatingLevel];
            anyOverloadParameter = (LogicalOrDeviceParameter)enumeratedParameters[DeviceParameterId.AnySignalClipped];
            clearAllAttentionParameter = (MultiSwitchStateDeviceParameter)enumeratedParameters[DeviceParameterId.AttentionClearAll];
            anyAttentionParameter = (LogicalOrDeviceParameter)enumeratedParameters[DeviceParameterId.AnyAttentionEngaged];
            localOwnershipParameter = (LocalOwnershipStateDeviceParameter)enumeratedParameters[DeviceParameterId.LocalOwnership];
            firstOwnershipMacroParameter = (OwnershipMacroDeviceParameter)enumeratedParameters[DeviceParameterId.OwnAllUnownedChannels];
            secondOwnershipMacroParameter = (OwnershipMacroDeviceParameter)enumeratedParameters[DeviceParameterId.OwnOrTakeAllChannels];
            thirdOwnershipMacroParameter = (OwnershipMacroDeviceParameter)enumeratedParameters[DeviceParameterId.ReleaseAllOwnedChannels];
            recalibrateAllParameter = (MultiSwitchStateDeviceParameter)enumeratedParameters[DeviceParameterId.RecalibrateAll];
            extraParameters = enumeratedParameters.Values.ToList();
            extraParameters.ConfigureStatePropagationPolicy();
            priroraConMonParametersBuilder = new PriroraConMonDeviceParametersBuilder<DeviceParameterId>(enumeratedParameters);
            m_ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DeviceParameterId>(
                CreateLocalOwnershipStateParameter(), new PRIRORA.IONet.Domains.Domain[0], id => enumeratedParameters[id]));

            base.BuildDeviceParameters();
        }

        /// <summary>
        /// Builds the DeviceParameters of this instance.
        /// </summary>
        protected override void BuildIOParameters()
        {
            ioCollection = GetDeviceIOCollection(SubHostId.Audio);
            // ioCollection must be assigned before the base builds the IO, because the handlers
            // that run afterwards depend on it.
            base.BuildIOParameters();
        }

        /// <summary>
        /// Takes a snapshot of all parameters which should be snapshotted.
        /// </summary>
        /// <returns>The <see cref="Snapshot"/>.</returns>
        public override Snapshot TakeSnapshotOfDeviceParameters()
        {
            return enumeratedParameters?.TakeSnapshotOfParameters();
        }

        /// <summary>
        /// Applies a snapshot to the device parameters.
        /// </summary>
        /// <param name="snapshot">The <see cref="Snapshot"/> to apply.</param>
        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot)
        {
            // Parameters are reordered before recall, so the snapshot is applied in recall order
            // rather than in enumeration order.
            enumeratedParameters?.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        /// <summary>
        /// Attaches DeviceParameters to the given host.
        /// </summary>
        /// <param name="netHost">The <see cref="Host"/>
        /// to attach to.</param>
        protected override void AttachDeviceParameters(Host netHost)
        {
            // The base attachment must run first. The extra parameters depend on the inputs and
            // outputs already being attached.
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
            // The cast throws if any input is not a AnalogueInputChannelDriver, so the IO
            // builder must only produce inputs of that type.
            foreach (var input in collection.Inputs.Cast<AnalogueInputChannelDriver>())
            {
                input.UpdateDeviceGainRange(inputSettingParameter);
            }
        }

        private void RegisterAttentionSwitches(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);
            // One switch array is shared by both the clear-all and the any-attention aggregates,
            // so they always cover the same switches.
            var attentionSwitches = Enumerables.Flatten(
                collection.Inputs.Cast<AnalogueInputChannelDriver>().Select(
                    input => input.MuteSwitch)).ToArray();

            clearAllAttentionParameter.RegisterSwitchParameters(attentionSwitches);
            anyAttentionParameter.RegisterSwitchParameters(attentionSwitches);
        }

        /// <summary>
        /// Registers handlers for the input mode parameters of all inputs.
        /// </summary>
        private void RegisterInputModeHandlers()
        {
            PriroraAssert.Assert(ioCollection != null);

            // Runs once up front so that the recalibrate set matches the current input modes
            // before any change event fires.
            UpdateRecalibrateAllSwitches();

            foreach (var param in Enumerables.Flatten(
                ioCollection.Inputs.Cast<AnalogueInputChannelDriver>().Select(
                    input => input.InputLevelSwitch)).ToArray())
            {
                // Subscriptions are added with no matching removal, so calling this more than once
                // would make each mode change trigger several rebuilds.
                param.ValueUpdated += HandleInputModeUpdated;
            }
        }

        private void HandleInputModeUpdated(object sender, System.EventArgs e)
        {
            UpdateRecalibrateAllSwitches();
        }

        private void UpdateRecalibrateAllSwitches()
        {
            var recalibrateSwitches = Enumerables.Flatten(
               ioCollection.Inputs.Cast<AnalogueInputChannelDriver>().Select(
               input => input.GainParameter)).ToArray();

            // Deregistering everything first stops switches from an earlier input mode from
            // building up across updates.
            recalibrateAllParameter.DeregisterAllSwitchParameters();
            recalibrateAllParameter.RegisterSwitchParameters(recalibrateSwitches);
        }

        /// <summary>
        /// Registers the overload parameters of the inputs and outputs of the device.
        /// </summary>
        /// <param name="collection">DeviceIOCollection.</param>
        public void BatchBuildDockingPaneAndDeleteImage(DeviceIOCollection collection)
        {
            // Inputs can add several overload flags each, while each output adds exactly one.
            // Example: 16 inputs with 2 flags each plus 8 outputs gives 40 switches.
            var overloadSwitches = Enumerables.Flatten(
                collection.Inputs.Cast<AnalogueInputChannelDriver>().SelectMany(
                    input => input.SignalOverloadFlags),
                collection.Outputs.Cast<AnalogueOutputChannelDriver>().Select(
                    output => output.SignalOverloadFlagParameter)).ToArray();

            anyOverloadParameter.RegisterSwitchParameters(overloadSwitches);
        }

        /// <summary>
        /// Dispose the instance.
        /// </summary>
        /// <param name="disposing">Whether we are disposing.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only the managed unsubscribe depends on disposing. The finally block makes sure
                // base disposal still runs if that unsubscribe throws.
                if (disposing && sampleRateHandler != null)
                {
                    sampleRateHandler.StatusChanged -= HandleStatusChanged;
                    sampleRateHandler = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion // Non-public methods

        /// <summary>
        /// Creates instances of this device class.
        /// </summary>
        internal sealed class Factory: SB_16_12_DriverFactory<SB_16_12_A_DeviceDriver>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Factory"/> class.
            /// </summary>
            /// <param name="classification">The classification of the device class.</param>
            internal Factory(SB_16_12_A_DeviceClassification classification)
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
                // Factory used by the classification to create the "SB 16.12" driver for a given
                // host slot.
                return new SB_16_12_A_DeviceDriver(
                    host,
                    indexOnHost);
            }
        }
    }
}
