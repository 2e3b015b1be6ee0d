/*
 * Drives the DeviceB function of an SB 16.12 unit, following the same pattern as the DeviceA
 * driver in a smaller form. It has no routing-device or sample-rate handling and no snapshot
 * overrides. HandleBuiltAndRegisteredIO fetches the audio-input collection fresh instead of
 * caching it, and its inputs are treated as ViewEventArgsPaneEditor units. It then hands intParam
 * to each input and registers the inputs' mute-entry and reference-interrupt parameters with two
 * logical-or aggregates. The nested factory creates one driver per host index.
 */
namespace SB_16_12.Driver
{
    using PRIRORA.IODevice;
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
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;

    /// <summary>
    /// Defines the SB 16.12 device's DeviceB object.
    /// </summary>
    [DeviceContracts]
    [SB_16_12_Specification(16, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 16.12 B", false)]
    internal sealed class StubSitePaneEditor : SolutionProviderPaneEditor
    {
        /// <summary>
        /// Extra parameters attached to the network host after the base ones; null entries are
        /// skipped.
        /// </summary>
        private List<DeviceParameter> psets;
        private IBuildsPriroraConMonDeviceParameters priroraConMonM;
        /// <summary>
        /// Aggregate over every input's mute-entry parameter.
        /// </summary>
        private LogicalOrDeviceParameter statusAndParam;
        /// <summary>
        /// Aggregate over every input's reference-interrupt parameters; unlike DeviceA, outputs add
        /// nothing here.
        /// </summary>
        private LogicalOrDeviceParameter logicalOrParam;
        private LocalOwnershipStateDeviceParameter localOwnParam;
        private IntDeviceParameter intParam;

        private static readonly SeverityTraceSource TraceSource;
        private static readonly SeverityTraceSource InfoTraceSource;

        static StubSitePaneEditor()
        {
            TraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver");
            InfoTraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver(info)", SourceLevels.Information);
        }

        public StubSitePaneEditor(IHostsDevices host, ushort indexOnHost)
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
            get { return "SB_16_12.DeviceB."; }
        }

        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter
        {
            get { return localOwnParam; }
        }
        
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new EmulatorHelperPaneEditor();
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            // DeviceB provides no PriroraConMon parameter builder, so callers get null here.
            return null;
        }

        protected override void HandleBuiltAndRegisteredIO()
        {
            // The collection is looked up here on each call rather than cached in a field, so only
            // this method's three steps use it.
            DeviceIOCollection deviceIOCollection = GetDeviceIOCollection(SubHostId.AudioInput);

            this.ConfigureFunction_UpdateFilter_And_MixGreen_Output_ToInput(deviceIOCollection);
            this.SetInOutAndSrcRatesAsync(deviceIOCollection);
            this.RouteRouterFunctionOwnership(deviceIOCollection);

            // The base handling runs only after all three registrations are done.
            base.HandleBuiltAndRegisteredIO();
        }        
      
        protected override void AttachDeviceParameters(Host netHost)
        {
            base.AttachDeviceParameters(netHost);

            // Base parameters are attached first, then each non-null entry of psets.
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
            // Cast throws InvalidCastException if any input is not a ViewEventArgsPaneEditor;
            // every input receives the same intParam instance.
            foreach (ViewEventArgsPaneEditor unit in deviceIOCollection.Inputs.Cast<ViewEventArgsPaneEditor>())
            {
                unit.UpdatePaneParameter(intParam);
            }
        }

        private void SetInOutAndSrcRatesAsync(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);
            // One mute-entry parameter per input, in input order, registered only with
            // statusAndParam.
            var orderParams = deviceIOCollection.Inputs
                                       .Cast<ViewEventArgsPaneEditor>()
                                       .Select(x => x.MuteEntryParameter)
                                       .ToArray();

            // Registration adds to statusAndParam without deregistering first, so it relies on
            // this method running once per IO build.
            this.statusAndParam.RegisterSwitchParameters(orderParams);
        }

        public void RouteRouterFunctionOwnership(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);
            // SelectMany flattens each input's reference-interrupt sequence in input order; two
            // inputs with three parameters each give six entries.
            BoolDeviceParameter<bool>[] muteParameters = deviceIOCollection.Inputs.Cast<ViewEventArgsPaneEditor>().SelectMany(x => x.ReferenceInterruptParameter).ToArray();
            logicalOrParam.RegisterSwitchParameters(muteParameters);            
        }

        /// <summary>
        /// Creates the DeviceB driver instances.
        /// </summary>
        internal sealed class PcitureHelperPaneEditor : NetworkEventArgsPaneEditor<StubSitePaneEditor>
        {
            internal PcitureHelperPaneEditor(SB_16_12_B_DeviceClassification deviceClassification)
                    : base(deviceClassification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                // Each call returns a new DeviceB driver bound to the given host and index.
                return new StubSitePaneEditor(host, indexOnHost);
            }
        }
    }
}
