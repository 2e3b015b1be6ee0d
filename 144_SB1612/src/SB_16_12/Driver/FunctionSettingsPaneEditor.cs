/*
 * Drives the DeviceB function of an SB 16.12 unit on top of SolutionProviderPaneEditor, supplying
 * trace sources, a parameter name prefix, an audio IO builder and the ownership and attention
 * parameters the base class asks for. BuildIOParameters caches the audio-input IO collection in
 * deviceIoDomain. HandleBuiltAndRegisteredIO then wires every input, and for one group every
 * output, into aggregate switch parameters, and lists the ownership macros in the Stream and
 * Activity domains. HandleRoutingDeviceChanged keeps one StatusChanged subscription on the current
 * routing device's sample-rate handler, and Dispose removes it. Snapshots are taken and restored
 * through settingsEp, and the nested factory creates one driver per host index.
 */
namespace SB_16_12.Driver
{
    using PRIRORA.DanteDotNet.Routing;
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
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Ownership.Control;
    using PRIRORA.DraneNo.IODevice.Snapshotting;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Defines the SB 16.12 device's DeviceA object.
    /// </summary>
    [SB_16_12_Specification(16, 8, 0, 0, 4, 4, 2, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 16.12", false)]
    [DeviceContracts]
    internal sealed class FunctionSettingsPaneEditor : SolutionProviderPaneEditor
    {
        /// <summary>
        /// Audio-input IO collection cached by BuildIOParameters; every wiring step in
        /// HandleBuiltAndRegisteredIO reads it, so it must be set before that handler runs.
        /// </summary>
        private DeviceIOCollection deviceIoDomain;
        /// <summary>
        /// Extra parameters attached to the network host after the base ones in
        /// AttachDeviceParameters; null entries are skipped there.
        /// </summary>
        private List<DeviceParameter> psets;
        private IBuildsPriroraConMonDeviceParameters priroraConMonM;
        private EnumeratedParametersCollection<DeviceParameterId> settingsEp;
        private LogicalOrDeviceParameter statusAndParam;
        private LogicalOrDeviceParameter logicalOrParam;
        /// <summary>
        /// Aggregate switch over the inputs' mute-entry parameters; it is also what
        /// GetClearAllAttentionDeviceParameter returns.
        /// </summary>
        private MultiSwitchStateDeviceParameter multiSoloMuteParam;
        /// <summary>
        /// Aggregate switch over the inputs' gain-control parameters, rebuilt from scratch whenever
        /// any input's mode parameter updates.
        /// </summary>
        private MultiSwitchStateDeviceParameter multiSwitchParam;
        /// <summary>
        /// Aggregate over every input's reference-interrupt parameters followed by every output's
        /// signal-overload flag.
        /// </summary>
        private ComparisonDeviceParameter reOrderedParam;
        private OwnershipMacroDeviceParameter ownershipParam;
        private OwnershipMacroDeviceParameter exclOwnParam;
        private OwnershipMacroDeviceParameter exclAppParam;
        private LocalOwnershipStateDeviceParameter localOwnParam;
        private IntDeviceParameter intParam;
        private RoutingDevice device;

        /// <summary>
        /// Sample-rate handler of the current routing device, kept so its StatusChanged
        /// subscription can be removed when the device changes or on dispose.
        /// </summary>
        private DeviceSampleRateHandler sampleRateHandler;
        private static readonly SeverityTraceSource TraceSource;
        private static readonly SeverityTraceSource InfoTraceSource;

        /// <summary>
        /// Creates both trace sources once, shared by all instances; the info source is set to the
        /// Information level.
        /// </summary>
        static FunctionSettingsPaneEditor()
        {
            TraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver");
            InfoTraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver(info)", SourceLevels.Information);
        }

        public FunctionSettingsPaneEditor(IHostsDevices host, ushort indexOnHost)
                : base(host, indexOnHost)
        {
        }

        public override SeverityTraceSource Trace
        {
            get { return TraceSource; }
        }

        public override SeverityTraceSource InfoTrace
        {
            get { return InfoTraceSource; }
        }

        public override string ParameterNamePrefix
        {
            get { return "SB_16_12.DeviceA."; }
        }

        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter
        {
            get { return localOwnParam; }
        }

        public override DeviceParameter GetClearAllAttentionDeviceParameter()
        {
            return multiSoloMuteParam;
        }

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new ActivityInfoPaneEditor();
        }

        protected override void HandleRoutingDeviceChanged()
        {
            // Detach from the previous handler before reassigning, so a handler that is kept or
            // returned again never ends up subscribed twice.
            if (this.sampleRateHandler != null)
            {
                this.sampleRateHandler.StatusChanged -= this.SampleRateHandler_StatusChanged;
            }

            // With no routing host, device and sampleRateHandler keep their previous values, and
            // the old handler is subscribed again below.
            if (DanteRoutingDeviceHost != null)
            {
                device = DanteRoutingDeviceHost.RoutingDevice;
                this.sampleRateHandler = DanteRoutingDeviceHost.RoutingDevice.SampleRateHandler;
            }

            if (this.sampleRateHandler != null)
            {
                this.sampleRateHandler.StatusChanged += this.SampleRateHandler_StatusChanged;
            }

            base.HandleRoutingDeviceChanged();
        }


        private void SampleRateHandler_StatusChanged(object sender, EventArgs e)
        {
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return this.priroraConMonM;
        }

        protected override void HandleBuiltAndRegisteredIO()
        {
            // The wiring steps all use the same cached collection; SrcRatesSlowpath reads the
            // field directly rather than taking it as an argument.
            this.ConfigureFunction_UpdateFilter_And_MixGreen_Output_ToInput(deviceIoDomain);
            this.SetInOutAndSrcRatesAsync(deviceIoDomain);
            this.SrcRatesSlowpath();
            this.RouteRouterFunctionOwnership(deviceIoDomain);

            // Only the ownership macros that exist are listed: any of the three that is null is
            // dropped before the array goes to both domains.
            var ownershipMacroDeviceParameters = (new[] { ownershipParam, exclOwnParam, exclAppParam })
                .WhereNotNull()
                .ToArray();

            DeviceDictionaryPaneEditor.ListDomain(this, ownershipMacroDeviceParameters, DomainId.Stream);

            DeviceDictionaryPaneEditor.ListDomain(this, ownershipMacroDeviceParameters, DomainId.Activity);

            base.HandleBuiltAndRegisteredIO();
        }

        protected override void BuildIOParameters()
        {
            // Caching happens before base building so the collection is ready by the time
            // HandleBuiltAndRegisteredIO runs.
            deviceIoDomain = this.GetDeviceIOCollection(SubHostId.AudioInput);

            base.BuildIOParameters();
        }

        public override Snapshot TakeSnapshotOfDeviceParameters()
        {
            // The snapshot covers only the parameters held in settingsEp.
            return this.settingsEp.TakeSnapshotOfParameters<DeviceParameterId>();
        }

        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot)
        {
            // Need to call the setters in the right order
            this.settingsEp.OrderForSnapshotRecall().ApplySnapshot<DeviceParameterId>(snapshot);
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            base.AttachDeviceParameters(netHost);

            foreach (DeviceParameter deviceParameter in this.psets.WhereNotNull())
            {
                this.AttachParameter(deviceParameter);
            }
        }

        protected override LocalOwnershipStateDeviceParameter UpdateProjectParameter()
        {
            return localOwnParam;
        }

        public void ConfigureFunction_UpdateFilter_And_MixGreen_Output_ToInput(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);
            // Cast throws InvalidCastException if any input is not a DeploymentStreamPaneEditor;
            // every input receives the same intParam instance.
            foreach (DeploymentStreamPaneEditor unit in deviceIOCollection.Inputs.Cast<DeploymentStreamPaneEditor>())
            {
                unit.UpdatePaneParameter(intParam);
            }
        }

        private void SetInOutAndSrcRatesAsync(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);
            // One mute-entry parameter per input, in input order; the same array is registered
            // with both aggregates below.
            var coarseVolumeParams = deviceIOCollection.Inputs
                                       .Cast<DeploymentStreamPaneEditor>()
                                       .Select(x => x.MuteEntryParameter)
                                       .ToArray();

            this.multiSoloMuteParam.RegisterSwitchParameters(coarseVolumeParams);
            this.statusAndParam.RegisterSwitchParameters(coarseVolumeParams);
        }

        private void SrcRatesSlowpath()
        {
            PriroraAssert.Assert(this.deviceIoDomain != null);

            // Registers the gain-control switches once now; InputModeParameter_ValueUpdated
            // repeats this on each mode change.
            this.SubscribeSeedToSlotWhileRouterQuotaZero();
            var inputModeParameters = this.deviceIoDomain.Inputs
                                            .Cast<DeploymentStreamPaneEditor>()
                                            .Select(x => x.InputModeParameter)
                                            .ToArray();

            foreach (var inputModeParameter in inputModeParameters)
            {
                // Each input's mode parameter triggers a full re-registration of the gain switches
                // whenever its value updates.
                inputModeParameter.ValueUpdated += this.InputModeParameter_ValueUpdated;
            }
        }

        private void InputModeParameter_ValueUpdated(object sender, EventArgs e)
        {
            this.SubscribeSeedToSlotWhileRouterQuotaZero();
        }

        private void SubscribeSeedToSlotWhileRouterQuotaZero()
        {
            var gainTrimParameters = this.deviceIoDomain.Inputs
                                            .Cast<DeploymentStreamPaneEditor>()
                                            .Select(x => x.GainControlParameter)
                                            .ToArray();

            // Deregistering first makes this a rebuild, so repeated calls replace the registered
            // set instead of adding duplicates; the array is read fresh each time, reflecting
            // whatever GainControlParameter each input returns at that moment.
            multiSwitchParam.DeregisterAllSwitchParameters();
            var parameter = multiSwitchParam;
            BoolDeviceParameter<bool>[] deviceParameters = gainTrimParameters;
            parameter.RegisterSwitchParameters(deviceParameters);
        }

        public void RouteRouterFunctionOwnership(DeviceIOCollection deviceIOCollection)
        {
            // Each input contributes its whole sequence of reference-interrupt parameters, then
            // each output adds one overload flag; for example, two inputs with two parameters each
            // plus one output give five entries, the four input ones first.
            BoolDeviceParameter<bool>[] muteParameters = deviceIOCollection.Inputs
                .Cast<DeploymentStreamPaneEditor>()
                .SelectMany(x => x.ReferenceInterruptParameter)
                .Concat(deviceIOCollection.Outputs.Cast<SymbolLoaderPaneEditor>().Select(x => x.SignalOverloadFlagParameter))
                .ToArray();
            reOrderedParam.RegisterSwitchParameters(muteParameters);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Managed cleanup runs only when disposing is true; nulling the field makes a
                // second Dispose skip the unsubscription.
                if (disposing)
                {
                    if (this.sampleRateHandler != null)
                    {
                        this.sampleRateHandler.StatusChanged -= this.SampleRateHandler_StatusChanged;
                        this.sampleRateHandler = null;
                    }
                }
            }
            finally
            {
                // Placed in finally so base disposal still runs if detaching the handler throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Creates the DeviceA driver instances.
        /// </summary>
        internal sealed class AssistantTokenPaneEditor : NetworkEventArgsPaneEditor<FunctionSettingsPaneEditor>
        {
            internal AssistantTokenPaneEditor(SB_16_12_A_DeviceClassification deviceClassification)
                    : base(deviceClassification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                // Each call returns a new driver bound to the given host and index.
                return new FunctionSettingsPaneEditor(host, indexOnHost);
            }
        }
    }
}
