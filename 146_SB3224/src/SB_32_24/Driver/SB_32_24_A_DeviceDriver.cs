/*
 * Drives the SB 32.24 A device. It builds the device-level parameters and the audio IO collection,
 * then ties those device parameters to the per-channel parameters once the IO is built and
 * registered. Combining parameters (logical-OR, multi-switch, comparison and ownership macros) are
 * fed arrays gathered from every analogue input, output or channel switch. The comparison
 * parameter keeps the routing device's transmit channel count against the specified input count.
 * Handlers attached to the routing device, its sample-rate handler, input mode parameters and
 * channel-switch enable parameters are detached again when the routing device changes or the
 * driver is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.DanteDotNet.Routing;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.DraneNo.IODevice.Ownership;
using Snapshot = PRIRORA.IODevice.Snapshotting.Snapshot;

namespace SB_32_24.Driver
{
    /// <summary>
    /// SetUpTxCompleteParameter reads the audio and AES input counts from this attribute, so
    /// changing those arguments changes the threshold the transmit channel count is compared
    /// against.
    /// </summary>
    [SB_32_24_Specification(32, 16, 0, 0, 8, 8, 2, 4, ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    [DeviceClassification("SB 32.24", false)]
    internal sealed class SB_32_24_A_DeviceDriver : SB_32_24_DeviceDriverBase,
        IHasRecalibrateAllParameter
    {
        #region Private Static Fields

        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver");

        /// <summary>
        /// This second trace source passes messages at Information level, separately from the
        /// general trace source.
        /// </summary>
        private static readonly SeverityTraceSource InfoTraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver(info)", SourceLevels.Information);

        #endregion

        #region Private Instance Fields

        /// <summary>
        /// Holds the audio sub-host collection, set in BuildIOParameters. The setup methods called
        /// from HandleBuiltAndRegisteredIO assert it is not null and use it to reach every analogue
        /// input and output.
        /// </summary>
        private DeviceIOCollection? _deviceIOCollections;

        private List<DeviceParameter>?
            _deviceParameters;

        private IBuildsPriroraConMonDeviceParameters? _deviceParametersBuilder;

        /// <summary>
        /// Maps each DeviceParameterId to its built parameter. While it is null, snapshots are
        /// neither taken nor applied.
        /// </summary>
        private EnumeratedParametersCollection<DeviceParameterId>? _deviceParameterValueCollection;

        private LogicalOrDeviceParameter? _inputAttentionParameter;

        private LogicalOrDeviceParameter? _inputConfigurationTrackingUpdateReceivedParameter;

        private MultiSwitchStateDeviceParameter? _clearAllAttentionCombinedParameter;

        private MultiSwitchStateDeviceParameter? _recalibrateAllParameter;

        /// <summary>
        /// Holds the transmit channel count as object one and the audio-plus-AES input count as
        /// object two. It is created in BuildDeviceParameters and configured only after the IO
        /// exists.
        /// </summary>
        private ComparisonDeviceParameter? _txCompleteParameter;

        private OwnershipMacroDeviceParameter? _erroneousTxChannelsParameter;

        private OwnershipMacroDeviceParameter? _interfaceErrorParameter;

        private OwnershipMacroDeviceParameter? _interfaceStatusUnknownParameter;

        private LocalOwnershipStateDeviceParameter? _localOwnershipStateParameter;

        /// <summary>
        /// Despite its name, this holds the parameter built for DeviceParameterId.OperatingLevel.
        /// Each analogue input uses it as the source for its gain range modifiers.
        /// </summary>
        private IntDeviceParameter? _notSupportedSampleRateParameter;

        /// <summary>
        /// The routing device and its sample-rate handler are kept so that handlers can be detached
        /// from the same instances they were attached to.
        /// </summary>
        private RoutingDevice? _routingDevice;

        private DeviceSampleRateHandler? _routingDeviceSampleRateHandler;

        #endregion

        #region Public Instance Constructors

        public SB_32_24_A_DeviceDriver(IHostsDevices parent, ushort indexOnHost) : base(parent, indexOnHost)
        {
        }

        #endregion

        #region  Public Instance Properties

        public override SeverityTraceSource Trace => TraceSource;

        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        public override string ParameterNamePrefix => $"SB_32_24.DeviceA.";

        protected override LocalOwnershipStateDeviceParameter? LocalOwnershipParameter =>
            _localOwnershipStateParameter;

        public MultiSwitchStateDeviceParameter? RecalibrateAllParameter => _recalibrateAllParameter;
        #endregion

        #region Public Instance Methods

        public override DeviceParameter? GetClearAllAttentionDeviceParameter() => _clearAllAttentionCombinedParameter;

        protected override AudioDeviceIOBuilder? GetAudioDeviceIOBuilder() => new SecondaryAudioIOBuilder();

        /// <summary>
        /// Each handler is removed from the previous instances before the new host's instances are
        /// attached. Without this, an old device would keep calling into this driver, and a device
        /// seen twice would raise each event twice.
        /// </summary>
        protected override void HandleRoutingDeviceChanged()
        {
            if (_routingDeviceSampleRateHandler is not null)
            {
                _routingDeviceSampleRateHandler.StatusChanged -= RoutingDevice_StatusChanged;
            }

            if (_routingDevice is not null)
            {
                _routingDevice.DeviceTxChannels.HasObtainedChannelsChanged -= RoutingDevice_DeviceTxChannels_HasObtainedChannelsChanged;
            }

            if (DanteRoutingDeviceHost is not null)
            {
                _routingDevice = DanteRoutingDeviceHost.RoutingDevice;
                _routingDeviceSampleRateHandler = DanteRoutingDeviceHost.RoutingDevice.SampleRateHandler;
            }

            if (_routingDevice is not null)
            {
                _routingDevice.DeviceTxChannels.HasObtainedChannelsChanged += RoutingDevice_DeviceTxChannels_HasObtainedChannelsChanged;
            }

            if (_routingDeviceSampleRateHandler is not null)
            {
                _routingDeviceSampleRateHandler.StatusChanged += RoutingDevice_StatusChanged;
            }
            // The count is refreshed straight after rewiring, so the comparison reflects the new
            // routing device even if it never raises HasObtainedChannelsChanged.
            RefreshTransmitChannelCount();
            base.HandleRoutingDeviceChanged();
        }

        private void RoutingDevice_DeviceTxChannels_HasObtainedChannelsChanged(object? sender, EventArgs eventArgs)
        {
            RefreshTransmitChannelCount();
        }

        private void RoutingDevice_StatusChanged(object? sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// The update is skipped while no routing device host exists. If the completeness parameter
        /// has not been created yet, the call is skipped.
        /// </summary>
        private void RefreshTransmitChannelCount()
        {
            if (DanteRoutingDeviceHost is not null)
            {
                // AllChannels is counted afresh on each call. For example, a routing device
                // exposing 24 transmit channels sets object one to 24.
                _txCompleteParameter?.SetObjectOne(
                    DanteRoutingDeviceHost.RoutingDevice.DeviceTxChannels.AllChannels.Count());
            }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => _deviceParametersBuilder;

        /// <summary>
        /// The helpers here run in sequence, and each reads the IO collection and the device
        /// parameters built earlier. The base handler runs only after all links and subscriptions
        /// exist.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            CheckSymbolAndDeleteImage(_deviceIOCollections);

            SetUpClearAttentionIfInput(_deviceIOCollections);

            SetUpAudioInputGainCompDevice();

            BatchBuildDockingPaneAndDeleteImage(_deviceIOCollections);

            // WhereNotNull drops any macro parameter that was not built, so registration only
            // receives real parameters.
            OwnershipMacroDeviceParameter[] macroParameters = new[]
            {
                _erroneousTxChannelsParameter,
                _interfaceErrorParameter,
                _interfaceStatusUnknownParameter,
            }.WhereNotNull().ToArray();

            // The same three macros are registered once for analogue input channels and once for
            // digital input channels, so they act on both domains.
            OwnershipMacroExtensions.RegisterOwnershipMacros(this, macroParameters, DomainId.AnalogueInputChannel);
            OwnershipMacroExtensions.RegisterOwnershipMacros(this, macroParameters, DomainId.DigitalInputChannel);

            SetUpTxCompleteParameter();

            SubscribeToChannelEnabledParameters();

            base.HandleBuiltAndRegisteredIO();
        }

        /// <summary>
        /// Builds the device's own parameters (<see cref="DeviceParameterId"/>) and its ownership of those
        /// subject to it. Runs before the IO is built, whose parameters take the local ownership parameter
        /// built here.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
            // Every field below is pulled out of this collection by id. A cast throws
            // InvalidCastException if the builder produced a different parameter type for that id.
            var parameters = _deviceParameterValueCollection = ParameterRangeBuilder.Instance.BuildParameters<DeviceParameterId>(this);
            _notSupportedSampleRateParameter = (IntDeviceParameter)parameters[DeviceParameterId.OperatingLevel];
            _inputConfigurationTrackingUpdateReceivedParameter = (LogicalOrDeviceParameter)parameters[DeviceParameterId.AnySignalClipped];
            _clearAllAttentionCombinedParameter = (MultiSwitchStateDeviceParameter)parameters[DeviceParameterId.AttentionClearAll];
            _inputAttentionParameter = (LogicalOrDeviceParameter)parameters[DeviceParameterId.AnyAttentionEngaged];
            _localOwnershipStateParameter = (LocalOwnershipStateDeviceParameter)parameters[DeviceParameterId.LocalOwnership];
            _erroneousTxChannelsParameter = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnAllUnownedChannels];
            _interfaceErrorParameter = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnOrTakeAllChannels];
            _interfaceStatusUnknownParameter = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.ReleaseAllOwnedChannels];
            _txCompleteParameter = (ComparisonDeviceParameter)parameters[DeviceParameterId.ChannelSwitchesEnabled];
            _recalibrateAllParameter = (MultiSwitchStateDeviceParameter)parameters[DeviceParameterId.RecalibrateAll];
            // This flat list is what AttachDeviceParameters later walks to attach each parameter
            // to the host.
            _deviceParameters = parameters.Values.ToList();
            _deviceParameters.ConfigureStatePropagationPolicy();
            _deviceParametersBuilder = new PriroraConMonDeviceParametersBuilder<DeviceParameterId>(parameters);
            // The enforcer gets the local ownership parameter, an empty domain array, and a lookup
            // that resolves any DeviceParameterId through the same collection.
            localOwnershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DeviceParameterId>(
                _localOwnershipStateParameter, new PRIRORA.IONet.Domains.Domain[0], id => parameters[id]));

            base.BuildDeviceParameters();
        }

        protected override void BuildIOParameters()
        {
            // The audio collection is captured before the base builds the remaining IO, and the
            // later setup steps rely on it.
            _deviceIOCollections = GetDeviceIOCollection(SubHostId.Audio);

            base.BuildIOParameters();
        }

        public override Snapshot? TakeSnapshotOfDeviceParameters()
        {
            // Reading the field into a local keeps the null check and the call on the same
            // reference.
            var parameters = _deviceParameterValueCollection;
            if (parameters is null)
            {
                return null;
            }

            return parameters.TakeSnapshotOfParameters();
        }

        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot)
        {
            var parameters = _deviceParameterValueCollection;
            if (parameters is null)
            {
                return;
            }

            // Parameters are reordered before recall, so snapshot values are applied in that order
            // rather than in dictionary order.
            parameters
                .OrderForSnapshotRecall()
                .ApplySnapshot(snapshot)
                ;
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            // The base parameters are attached first, then every non-null parameter from the list
            // built in BuildDeviceParameters.
            base.AttachDeviceParameters(netHost);

            foreach (DeviceParameter parameter in _deviceParameters.WhereNotNull())
            {
                AttachParameter(parameter);
            }
        }

        protected override LocalOwnershipStateDeviceParameter? GetLocalOwnershipStateParameter() => _localOwnershipStateParameter;

        /// <summary>
        /// Every input is cast to AnalogueInputChannelDriver, which throws if the audio collection
        /// holds any other input type. Each input then has its gain ranges configured from the same
        /// shared parameter.
        /// </summary>
        public void CheckSymbolAndDeleteImage(DeviceIOCollection? inputs)
        {
            PriroraAssert.Assert(inputs is not null);

            foreach (AnalogueInputChannelDriver input in inputs.Inputs.Cast<AnalogueInputChannelDriver>())
            {
                input.ConfigureGainRangeModifiers(_notSupportedSampleRateParameter);
            }
        }

        private void SetUpClearAttentionIfInput(DeviceIOCollection? inputs)
        {
            PriroraAssert.Assert(inputs is not null);

            // Only one sequence is flattened here: the DisableParameter of each analogue input.
            // The same array feeds both the clear-all multi-switch and the attention logical-OR.
            BoolDeviceParameter<bool>[] channelEnables = Enumerables.Flatten(new IEnumerable<BoolDeviceParameter<bool>>[]
                {
                    inputs.Inputs.Cast<AnalogueInputChannelDriver>()
                        .Select(input => input.DisableParameter)
                })
                .ToArray();

            _clearAllAttentionCombinedParameter!.RegisterSwitchParameters(channelEnables);
            _inputAttentionParameter!.RegisterSwitchParameters(channelEnables);
        }

        /// <summary>
        /// The reset-gain registration is built once now, then rebuilt whenever any input's mode
        /// parameter reports a value update.
        /// </summary>
        private void SetUpAudioInputGainCompDevice()
        {
            PriroraAssert.Assert(_deviceIOCollections is not null);
            UpdateGainCompDevice();

            foreach (
                PRIRORA.DraneNo.IODevice.Control.EnumDeviceParameter<AnalogueInputMode> inputConfigurationTrackingParameter in
                Enumerables.Flatten(new IEnumerable<PRIRORA.DraneNo.IODevice.Control.EnumDeviceParameter<AnalogueInputMode>>[]
                    {
                        _deviceIOCollections.Inputs.Cast<AnalogueInputChannelDriver>()
                            .Select(input => input.InputModeParameter)
                    })
                    .ToArray())
            {
                inputConfigurationTrackingParameter.ValueUpdated += RegisterInputConfigurationTrackingParameter_ValueUpdated;
            }
        }

        private void RegisterInputConfigurationTrackingParameter_ValueUpdated(object? sender, EventArgs e)
        {
            UpdateGainCompDevice();
        }

        private void UpdateGainCompDevice()
        {
            // The array is rebuilt from the current ResetGainParameter of each input, since an
            // input mode change may alter which parameter an input exposes.
            ResetGainCompensationDeviceParameter[] fromAnalogInputGainCompensationEnableParameters =
                Enumerables.Flatten(new IEnumerable<ResetGainCompensationDeviceParameter>[]
                    {
                        _deviceIOCollections!.Inputs.Cast<AnalogueInputChannelDriver>()
                            .Select(input => input.ResetGainParameter)
                    })
                    .ToArray();

            // Deregistering everything first means repeated updates replace the set rather than
            // adding duplicates.
            _recalibrateAllParameter!.DeregisterAllSwitchParameters();
            _recalibrateAllParameter.RegisterSwitchParameters(
                fromAnalogInputGainCompensationEnableParameters);
        }

        private void SubscribeToChannelEnabledParameters()
        {
            // Enable parameters come from the channel-switch sub-host. If that collection is null,
            // nothing is subscribed and the channel mapping is never refreshed from here.
            DeviceIOCollection? deviceInputs = GetDeviceIOCollection(SubHostId.ChannelSwitch);
            if (deviceInputs is not null)
            {
                Enumerables.Flatten(new IEnumerable<BoolDeviceParameter<bool>>[]
                    {
                        deviceInputs.Inputs.Cast<ChannelSwitchInput>().Select(input => input.EnabledParameter)
                    })
                    .ForEach(SubscribeToEnabledParameter);
            }
        }

        private void UnsubscribeFromChannelEnabledParameters()
        {
            // The collection is looked up again rather than cached, so this unsubscribes from
            // whatever enable parameters the sub-host holds at disposal time.
            DeviceIOCollection? deviceInputs = GetDeviceIOCollection(SubHostId.ChannelSwitch);
            if (deviceInputs is not null)
            {
                Enumerables.Flatten(new IEnumerable<BoolDeviceParameter<bool>>[]
                    {
                        deviceInputs.Inputs.Cast<ChannelSwitchInput>().Select(input => input.EnabledParameter)
                    })
                    .ForEach(UnsubscribeFromEnabledParameter);
            }
        }

        /// <summary>
        /// A change to any channel-switch enable rebuilds the routing device channel mapping, then
        /// tells listeners that the metered components changed.
        /// </summary>
        private void EnabledParameter_ValueUpdated(object? sender, ParameterValueEventArgs<bool> eventArgs)
        {
            RefreshRoutingDeviceChannelMapping();
            OnMeteredComponentsUpdated();
        }

        private void SetUpTxCompleteParameter()
        {
            // The result is true only when both objects are ints and the first is strictly less
            // than the second. With 24 transmit channels against 32 inputs it is true, while 32
            // against 32 is false, as is any non-int value.
            _txCompleteParameter!.SetComparisonFunction(
                (a, b) => a is int first && b is int second && first < second);

            // Both counts are ushort, so their sum is computed as int and cannot overflow before
            // it is stored as object two.
            ushort audioInputCount =
                SB_32_24_SpecificationAttribute.GetValue(this, a => a.AudioInputCount);
            ushort aesInputCount =
                SB_32_24_SpecificationAttribute.GetValue(this, a => a.AesInputCount);

            _txCompleteParameter.SetObjectTwo(audioInputCount + aesInputCount);
        }

        public void BatchBuildDockingPaneAndDeleteImage(DeviceIOCollection? inputs)
        {
            PriroraAssert.Assert(inputs is not null);

            // The logical-OR receives every flag parameter of each analogue input plus the signal
            // overload flag of each analogue output. Each output is cast to
            // AnalogueOutputChannelDriver first and then to AudioChannel.
            BoolDeviceParameter<bool>[] macroEnableParameters =
                Enumerables.Flatten(new IEnumerable<BoolDeviceParameter<bool>>[]
                    {
                        inputs.Inputs.Cast<AnalogueInputChannelDriver>()
                            .SelectMany(input => input.FlagParameters),
                        inputs.Outputs.Cast<AnalogueOutputChannelDriver>()
                            .Select(output => ((AudioChannel)output).SignalOverloadFlagParameter)
                    })
                    .ToArray();

            _inputConfigurationTrackingUpdateReceivedParameter!.RegisterSwitchParameters(macroEnableParameters);
        }

        /// <summary>
        /// Managed handlers are detached only when disposing is true. The finally block makes the
        /// base disposal run even if detaching throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (_routingDeviceSampleRateHandler is not null)
                    {
                        _routingDeviceSampleRateHandler.StatusChanged -= RoutingDevice_StatusChanged;
                        // The fields are cleared after detaching, so a later
                        // HandleRoutingDeviceChanged or Dispose does not detach from them a second
                        // time.
                        _routingDeviceSampleRateHandler = null;
                    }

                    if ( _routingDevice is not null)
                    {
                        _routingDevice.DeviceTxChannels.HasObtainedChannelsChanged -=
                            RoutingDevice_DeviceTxChannels_HasObtainedChannelsChanged;
                        _routingDevice = null;
                    }

                    UnsubscribeFromChannelEnabledParameters();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void SubscribeToEnabledParameter(BoolDeviceParameter<bool> enabledParameter)
        {
            enabledParameter.ValueUpdated += EnabledParameter_ValueUpdated;
        }

        private void UnsubscribeFromEnabledParameter(BoolDeviceParameter<bool> enabledParameter)
        {
            enabledParameter.ValueUpdated -= EnabledParameter_ValueUpdated;
        }
        #endregion

        #region Public Classes

        /// <summary>
        /// The factory is created for the A classification and constructs a new driver for each
        /// host and index it is asked for.
        /// </summary>
        internal sealed class Factory : SB_32_24_DeviceDriverFactory<SB_32_24_A_DeviceDriver>
        {
            internal Factory(SB_32_24_A_DeviceClassification classification) : base(classification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
                => new SB_32_24_A_DeviceDriver(host, indexOnHost);
        }

        #endregion
    }
}
