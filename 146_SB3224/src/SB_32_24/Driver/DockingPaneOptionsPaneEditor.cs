/*
 * Driver for the "SB 32.24" device classification that builds the device's parameters, links
 * per-channel parameters into aggregate switch parameters, and reacts to Dante routing changes.
 * BuildIOParameters stores the switch-device IO collection in m_DeviceIOControlsCollection, and
 * HandleBuiltAndRegisteredIO later reads it to register attention, gain-compensation and overload
 * parameters and the ownership domains, so BuildIOParameters must run first.
 * HandleRoutingDeviceChanged caches the routing device and its sample-rate handler and moves the
 * event subscriptions to them, so the Dante output-count comparison keeps up with the transmit
 * channel count. Channel switch enabled parameters are subscribed after the IO is registered and
 * unsubscribed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using JetBrains.Annotations;

using PRIRORA.DanteDotNet.Routing;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    /// <summary>
    /// The comparison threshold set in
    /// BindDeviceParameters_ReferenceParameterAndDolbyAtmosMixMixingParameterValuesSubscribersForDanteAudioOutputCount
    /// is read back from this specification attribute through
    /// SB_32_24_SpecificationAttribute.GetValue.
    /// </summary>
    [DeviceClassification("SB 32.24", false)]
    [SB_32_24_Specification(32, 16, 0, 0, 8, 8, 2, 4, ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    [UsedImplicitly]
    internal sealed class DockingPaneOptionsPaneEditor : XmlFileProviderPaneEditor
    {
        /// <summary>
        /// Nested factory: the registry-based base class calls CreateDevice to get driver
        /// instances, and each call builds a new one for the given host and index.
        /// </summary>
        [UsedImplicitly]
        internal sealed class StubCollectionPaneEditor : RegistryProviderPaneEditor<DockingPaneOptionsPaneEditor>
        {
            internal StubCollectionPaneEditor([NotNull] SB_32_24_A_DeviceClassification classification)
                : base(classification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new DockingPaneOptionsPaneEditor(host, indexOnHost);
            }
        }

        public DockingPaneOptionsPaneEditor(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        /// <summary>
        /// Both trace sources are static, so every driver instance of this type writes to them; the
        /// second one is fixed at Information level.
        /// </summary>
        private static readonly SeverityTraceSource s_severityTrace =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver");

        private static readonly SeverityTraceSource s_severityTraceInformation =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace => s_severityTrace;

        public override SeverityTraceSource InfoTrace => s_severityTraceInformation;

        public override string ParameterNamePrefix => "SB_32_24.DeviceA.";

        /// <summary>
        /// Null until BuildIOParameters runs; the steps run from HandleBuiltAndRegisteredIO assert
        /// that it is set.
        /// </summary>
        private DeviceIOCollection m_DeviceIOControlsCollection;
        private List<DeviceParameter> m_BlockDeviceControlParameters;

        private IBuildsPriroraConMonDeviceParameters m_DeviceControlParametersBuilder;

        /// <summary>
        /// Supplies both the parameter snapshot and the restore order for snapshot recall.
        /// </summary>
        private EnumeratedParametersCollection<DeviceParameterId> m_SnapshotProvidingParameters;

        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter => m_LocalOwnershipParameter;
        private LogicalOrDeviceParameter m_TempestMasterLocalOwnershipParameter;
        private LogicalOrDeviceParameter m_OwnershipFilterDeviceParameter;
        private MultiSwitchStateDeviceParameter m_AllAttentionParameter;
        private MultiSwitchStateDeviceParameter m_RemoteOwnershipIndicatorParameter;
        /// <summary>
        /// Object one holds the live Dante transmit channel count and object two the fixed input
        /// total; the comparison function decides how the two are related.
        /// </summary>
        private ComparisonDeviceParameter m_DanteAudioOutputCount;
        private OwnershipMacroDeviceParameter m_LocalOwnerParameter;
        private OwnershipMacroDeviceParameter m_CurrentOwnerParameter;
        private OwnershipMacroDeviceParameter m_REmoteOwnerParameter;
        private LocalOwnershipStateDeviceParameter m_LocalOwnershipParameter;
        private IntDeviceParameter m_SerialNumberString;
        private RoutingDevice m_RoutingDevice;
        private DeviceSampleRateHandler m_DeviceSampleRateHandler;

        public override DeviceParameter GetClearAllAttentionDeviceParameter()
        {
            return m_AllAttentionParameter;
        }

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new CommandFactoryPaneEditor();
        }

        /// <summary>
        /// Old subscriptions are removed before the cached objects are replaced, so handlers are
        /// never left on a stale device or attached twice. If DanteRoutingDeviceHost is null, the
        /// previous device and handler stay cached and are subscribed again.
        /// </summary>
        protected override void HandleRoutingDeviceChanged()
        {
            if (m_DeviceSampleRateHandler != null)
            {
                m_DeviceSampleRateHandler.StatusChanged -= m_DeviceSampleRateHandler_StatusChanged;
            }
            if (m_RoutingDevice != null)
            {
                m_RoutingDevice.DeviceTxChannels.HasObtainedChannelsChanged -= AudioOutputsHasObtainedChannelsChanged;
            }

            if (DanteRoutingDeviceHost != null)
            {
                m_RoutingDevice = DanteRoutingDeviceHost.RoutingDevice;
                m_DeviceSampleRateHandler = DanteRoutingDeviceHost.RoutingDevice.SampleRateHandler;
            }

            if (m_RoutingDevice != null)
            {
                m_RoutingDevice.DeviceTxChannels.HasObtainedChannelsChanged += AudioOutputsHasObtainedChannelsChanged;
            }
            if (m_DeviceSampleRateHandler != null)
            {
                m_DeviceSampleRateHandler.StatusChanged += m_DeviceSampleRateHandler_StatusChanged;
            }

            // Refreshes the count straight away, so a new device's channels are reflected without
            // waiting for a channel event.
            UpdateDanteAudioOutputCount();

            base.HandleRoutingDeviceChanged();
        }

        private void AudioOutputsHasObtainedChannelsChanged(object sender, EventArgs eventArgs)
        {
            UpdateDanteAudioOutputCount();
        }

        private void m_DeviceSampleRateHandler_StatusChanged(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Skips the update while the parameter or the routing device is missing; Count()
        /// enumerates every transmit channel each time.
        /// </summary>
        private void UpdateDanteAudioOutputCount()
        {
            ComparisonDeviceParameter outputCountParameter = m_DanteAudioOutputCount;
            if (outputCountParameter != null && m_RoutingDevice != null)
            {
                // This reads the channels through the cached m_RoutingDevice field rather than the
                // host.
                outputCountParameter.SetObjectOne(
                    m_RoutingDevice.DeviceTxChannels.AllChannels.Count());
            }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return m_DeviceControlParametersBuilder;
        }

        /// <summary>
        /// Order matters: the input-mode subscription first registers the gain-compensation
        /// parameters, the ownership domains are set up after the IO aggregates, and the channel
        /// switches are subscribed before the base handler runs.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            GenerateFileAndSplitFunction(m_DeviceIOControlsCollection);

            RegisterInputAttentionParameters(m_DeviceIOControlsCollection);

            SubscribeInputModeParameters();

            DetachComponentAndSplitFunction(m_DeviceIOControlsCollection);

            // Owner parameters that are null are dropped, and the same array is listed for both
            // the Local and the Phantom domain.
            var ownershipTransitions = new[]
            {
                m_LocalOwnerParameter,
                m_CurrentOwnerParameter,
                m_REmoteOwnerParameter
            }.WhereNotNull().ToArray();

            ControlResolverPaneEditor.ListDomain(this, ownershipTransitions,
                DomainId.Local);
            ControlResolverPaneEditor.ListDomain(this, ownershipTransitions,
                DomainId.Phantom);

            BindDeviceParameters_ReferenceParameterAndDolbyAtmosMixMixingParameterValuesSubscribersForDanteAudioOutputCount();

            SubscribeChannelSwitchEnabledParameters();
            base.HandleBuiltAndRegisteredIO();
        }

        protected override void BuildIOParameters()
        {
            // Captured before the base builds the parameters, so the field is ready for the steps
            // that follow.
            m_DeviceIOControlsCollection =
                GetDeviceIOCollection(SubHostId.SwitchDevice);
            base.BuildIOParameters();
        }

        public override Snapshot TakeSnapshotOfDeviceParameters()
        {
            return m_SnapshotProvidingParameters.TakeSnapshotOfParameters();
        }

        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot)
        {
            // Parameters are reordered by OrderForSnapshotRecall before the snapshot is applied,
            // not applied in collection order.
            m_SnapshotProvidingParameters.OrderForSnapshotRecall().ApplySnapshot(
                snapshot);
        }

        protected override void AttachDeviceParameters([NotNull] Host netHost)
        {
            // The base parameters are attached first; null entries in the block list are skipped.
            base.AttachDeviceParameters(netHost);
            foreach (var p in m_BlockDeviceControlParameters.WhereNotNull())
            {
                AttachParameter(p);
            }
        }

        protected override LocalOwnershipStateDeviceParameter UpdateProjectAndSplitFunction()
        {
            return m_LocalOwnershipParameter;
        }

        /// <summary>
        /// Gives every input the same serial-number parameter; Cast throws InvalidCastException if
        /// an input is not a ViewResolverPaneEditor.
        /// </summary>
        public void GenerateFileAndSplitFunction(DeviceIOCollection audioInputs)
        {
            PriroraAssert.Assert(audioInputs != null);
            foreach (ViewResolverPaneEditor input in audioInputs.Inputs.Cast<ViewResolverPaneEditor>())
            {
                input.UpdatePaneAndSplitFunction(m_SerialNumberString);
            }
        }

        private void RegisterInputAttentionParameters(DeviceIOCollection audioInputs)
        {
            PriroraAssert.Assert(audioInputs != null);

            // Flatten over a one-element array yields the same sequence. ToArray materialises it
            // so both aggregate parameters register the same array.
            BoolDeviceParameter<bool>[] attentionParameters = Enumerables.Flatten(
                new IEnumerable<BoolDeviceParameter<bool>>[]
                {
                    audioInputs.Inputs.Cast<ViewResolverPaneEditor>().Select(input => input.DetachLineAndSplitFunction)
                }).ToArray();

            m_AllAttentionParameter.RegisterSwitchParameters(attentionParameters);
            m_TempestMasterLocalOwnershipParameter.RegisterSwitchParameters(attentionParameters);
        }

        /// <summary>
        /// Registers the current set once, then hooks every input's mode parameter, so any mode
        /// change rebuilds the registration.
        /// </summary>
        private void SubscribeInputModeParameters()
        {
            PriroraAssert.Assert(
                m_DeviceIOControlsCollection != null);

            RegisterGainCompensationParameters();

            foreach (EnumDeviceParameter<AnalogueInputMode> parameter in Enumerables.Flatten(
                new IEnumerable<EnumDeviceParameter<AnalogueInputMode>>[]
                {
                    m_DeviceIOControlsCollection.Inputs.Cast<ViewResolverPaneEditor>()
                        .Select(input => input.ChangeReferenceAndSplitFunction)
                }).ToArray())
            {
                parameter.ValueUpdated += InputModeParameter_ValueUpdated;
            }
        }

        private void InputModeParameter_ValueUpdated(object sender, EventArgs e)
        {
            RegisterGainCompensationParameters();
        }

        /// <summary>
        /// Deregistering everything first means repeated calls, one per mode change, replace the
        /// registered set instead of adding duplicates.
        /// </summary>
        private void RegisterGainCompensationParameters()
        {
            ResetGainCompensationDeviceParameter[] gainCompensationParameters = Enumerables.Flatten(
                new IEnumerable<ResetGainCompensationDeviceParameter>[]
                {
                    m_DeviceIOControlsCollection.Inputs.Cast<ViewResolverPaneEditor>()
                        .Select(input => input.DisablePluginAndSplitFunction)
                }).ToArray();

            m_RemoteOwnershipIndicatorParameter.DeregisterAllSwitchParameters();
            m_RemoteOwnershipIndicatorParameter.RegisterSwitchParameters(gainCompensationParameters);
        }

        private void SubscribeChannelSwitchEnabledParameters()
        {
            // When the device has no channel-switch sub-host, nothing is subscribed.
            DeviceIOCollection channelSwitches = GetDeviceIOCollection(SubHostId.ChannelSwitch);
            if (channelSwitches != null)
            {
                Enumerables.Flatten(
                    new IEnumerable<BoolDeviceParameter<bool>>[]
                    {
                        channelSwitches.Inputs.Cast<ChannelSwitchInput>().Select(input => input.EnabledParameter)
                    }).ForEach(SubscribeChannelSwitchEnabledParameter);
            }
        }

        /// <summary>
        /// Mirrors the subscribe step over the same collection; removing a handler that was never
        /// added is a no-op for C# events.
        /// </summary>
        private void UnsubscribeChannelSwitchEnabledParameters()
        {
            DeviceIOCollection channelSwitches = GetDeviceIOCollection(SubHostId.ChannelSwitch);
            if (channelSwitches != null)
            {
                Enumerables.Flatten(
                    new IEnumerable<BoolDeviceParameter<bool>>[]
                    {
                        channelSwitches.Inputs.Cast<ChannelSwitchInput>().Select(input => input.EnabledParameter)
                    }).ForEach(UnsubscribeChannelSwitchEnabledParameter);
            }
        }

        /// <summary>
        /// Runs whenever any channel switch's enabled parameter updates. It refreshes the routing
        /// channel mapping and then raises the metered-components update.
        /// </summary>
        private void DanteAudioOutputCountParameter_ValueUpdated(object sender, ParameterValueEventArgs<bool> e)
        {
            RefreshRoutingDeviceChannelMapping();
            OnMeteredComponentsUpdated();
        }

        /// <summary>
        /// The comparison returns true only when both values are ints and the first is smaller. For
        /// example, with an AudioInputCount of 16 and an AesInputCount of 8 the threshold is 24, so
        /// 20 transmit channels compare true and 24 compare false.
        /// </summary>
        private void BindDeviceParameters_ReferenceParameterAndDolbyAtmosMixMixingParameterValuesSubscribersForDanteAudioOutputCount()
        {
            m_DanteAudioOutputCount.SetComparisonFunction(
                (low, high) => low is int && high is int && (int)low < (int)high);

            ushort channelCount1Value = SB_32_24_SpecificationAttribute.GetValue(
                this, attr => attr.AudioInputCount);
            ushort inputCount1Value = SB_32_24_SpecificationAttribute.GetValue(
                this, attr => attr.AesInputCount);

            // Adding two ushort values promotes the result to int, so the boxed threshold passes
            // the int check in the comparison.
            m_DanteAudioOutputCount.SetObjectTwo(channelCount1Value + inputCount1Value);
        }

        /// <summary>
        /// Each input adds several overload flags through SelectMany, while each output adds
        /// exactly one; all of them feed one aggregate parameter.
        /// </summary>
        public void DetachComponentAndSplitFunction(DeviceIOCollection audioIO)
        {
            PriroraAssert.Assert(audioIO != null);

            BoolDeviceParameter<bool>[] overloadParameters = Enumerables.Flatten(
                new IEnumerable<BoolDeviceParameter<bool>>[]
                {
                    audioIO.Inputs.Cast<ViewResolverPaneEditor>().SelectMany(input => input.CloseOutlineAndSplitFunction),
                    audioIO.Outputs.Cast<TextFileServicePaneEditor>().Select(output => output.SignalOverloadFlagParameter)
                }).ToArray();

            m_OwnershipFilterDeviceParameter.RegisterSwitchParameters(overloadParameters);
        }

        /// <summary>
        /// The try/finally ensures base.Dispose runs even if unsubscribing throws. The cached
        /// fields are nulled so a later routing change does not unsubscribe from them again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (m_DeviceSampleRateHandler != null)
                    {
                        m_DeviceSampleRateHandler.StatusChanged -= m_DeviceSampleRateHandler_StatusChanged;
                        m_DeviceSampleRateHandler = null;
                    }
                    if (m_RoutingDevice != null)
                    {
                        m_RoutingDevice.DeviceTxChannels.HasObtainedChannelsChanged -=
                            AudioOutputsHasObtainedChannelsChanged;
                        m_RoutingDevice = null;
                    }

                    UnsubscribeChannelSwitchEnabledParameters();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Subscribes the same handler that UnsubscribeChannelSwitchEnabledParameter removes, so
        /// subscribe and unsubscribe stay symmetric.
        /// </summary>
        private void SubscribeChannelSwitchEnabledParameter(
            BoolDeviceParameter<bool> deviceParameter)
        {
            deviceParameter.ValueUpdated += DanteAudioOutputCountParameter_ValueUpdated;
        }

        private void UnsubscribeChannelSwitchEnabledParameter(
            BoolDeviceParameter<bool> deviceParameter)
        {
            deviceParameter.ValueUpdated -= DanteAudioOutputCountParameter_ValueUpdated;
        }
    }
}
