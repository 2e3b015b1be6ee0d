/*
 * Holds the setup shared by the uncompensated stage-box drivers. After their I/O is built, it
 * registers per-channel parameters with device-wide switch and logical-or parameters.
 * BuildIOParameters stores the primary sub-host's I/O collection before the base build runs.
 * HandleBuiltAndRegisteredIO then uses that collection for attention, input-mode, overload and
 * input-switch registration, lists the ownership macros per domain, and finally calls the base.
 * Snapshots are taken from and applied to snapshotParameters, and AttachDeviceParameters attaches
 * this class's own parameters after the base's.
 */
namespace DanteStageBox.Driver
{
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.IODevice.Snapshotting;

    using PRIRORA.IONet;

    using PRIRORA.WelveZo.Ownership;

    using PRIRORA.DanteStageBox;
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DanteStageBox.Driver.Construction;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.DraneNo;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.DraneNo.IODevice.Ownership.Control;
    using PRIRORA.DraneNo.IODevice.Snapshotting;

    using LocalOwnershipStateDeviceParameter = PRIRORA.DraneNo.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter;
    using OwnershipMacroDeviceParameter = PRIRORA.DraneNo.IODevice.Ownership.Control.OwnershipMacroDeviceParameter;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Abstract base of the 8 I/O and 16-in uncompensated drivers in this document, each of which
    /// supplies its channel ranges through this constructor.
    /// </summary>
    abstract class UncompensatedDeviceDriverBase : PageTokenPaneEditor, IProvidesAnalogueGainConditioning
    {
        #region Fields and Properties

        /// <summary>
        /// Assigned in BuildIOParameters and dereferenced by the registration helpers below, so
        /// those helpers cannot run before it is set.
        /// </summary>
        private DeviceIOCollection deviceIO;
        private List<DeviceParameter> deviceParameters;

        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;
        private EnumeratedParametersCollection<DeviceParameterId> snapshotParameters;

        private LogicalOrDeviceParameter attentionActive;
        private LogicalOrDeviceParameter signalOverload;

        private MultiSwitchStateDeviceParameter clearAllAttention;
        private MultiSwitchStateDeviceParameter resetAllGainCompensation;
        private MultiSwitchStateDeviceParameter allInputSwitches;

        private IntDeviceParameter operatingLevel;

        private SwitchDeviceParameter autoPadEnable;

        private LocalOwnershipStateDeviceParameter localOwnership;

        /// <summary>
        /// Any of these six macros may be null; HandleBuiltAndRegisteredIO filters out nulls before
        /// listing each group under its domain.
        /// </summary>
        private OwnershipMacroDeviceParameter analogueOwnershipMacro1;
        private OwnershipMacroDeviceParameter analogueOwnershipMacro2;
        private OwnershipMacroDeviceParameter analogueOwnershipMacro3;
        private OwnershipMacroDeviceParameter digitalOwnershipMacro1;
        private OwnershipMacroDeviceParameter digitalOwnershipMacro2;
        private OwnershipMacroDeviceParameter digitalOwnershipMacro3;

        protected UncompensatedDeviceDriverBase(DeviceDriverConstructionArgs args, DanteChannelRanges channelRanges)
            : base(args, channelRanges)
        {
            PriroraAssert.Assert(args != null);
            PriroraAssert.Assert((object)channelRanges != null);
        }

        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter { get { return localOwnership; } }

        public IntDeviceParameter OperatingLevel { get { return operatingLevel; } }

        public SwitchDeviceParameter AutoPadEnable { get { return autoPadEnable; } }

        public override DeviceParameter GetClearAllAttentionDeviceParameter() { return clearAllAttention; }

        #endregion

        #region DeviceDriver Implementation

        /// <summary>
        /// Creates a new builder on every call, reading the GPI input and output counts from the
        /// device specification attribute found for this instance.
        /// </summary>
        protected override DeviceIOBuilder GetGpiChannelsBuilder() 
            => new PaneDesignerPaneEditor()
            {
                InputCount = DeviceSpecificationAttribute.GetValue<ushort>(this, specification => specification.GpiInputCount),
                OutputCount = DeviceSpecificationAttribute.GetValue<ushort>(this, specification => specification.GpiOutputCount)
            };

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
            => new NetworkSitePaneEditor();

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() { return priroraConMonDeviceParametersBuilder; }

        /// <summary>
        /// Steps run in a fixed order: list the inputs, register attention, input-mode, overload
        /// and input-switch parameters, list the macros per domain, and call the base last. Each
        /// Cast throws InvalidCastException when enumerated over an element of another type.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            AssemblyHelperPaneEditor.ListDomain(deviceIO.Inputs.Cast<AspectTablePaneEditor>(), this);

            RegisterAttentionParameters();
            RegisterInputModeHandlers();
            DetachComponentAndSplitFunction(deviceIO);
            UncheckConnectionAndSplitFunction(deviceIO);

            // For example, if only macros 1 and 3 are set, a two-element array is listed under
            // DomainId.Analogue.
            var analogueMacros = new[] { analogueOwnershipMacro1, analogueOwnershipMacro2, analogueOwnershipMacro3 }.WhereNotNull().ToArray();
            DatabaseManagerPaneEditor.ListDomain(this, analogueMacros, DomainId.Analogue);

            var digitalMacros = new[] { digitalOwnershipMacro1, digitalOwnershipMacro2, digitalOwnershipMacro3 }.WhereNotNull().ToArray();
            DatabaseManagerPaneEditor.ListDomain(this, digitalMacros, DomainId.Digital);

            base.HandleBuiltAndRegisteredIO();
        }

        protected override void BuildIOParameters()
        {
            // Assigned before the base call, so deviceIO is already set while
            // base.BuildIOParameters runs.
            deviceIO = GetDeviceIOCollection(SubHostId.Primary);

            base.BuildIOParameters();
        }

        #endregion

        #region GroupState

        public override Snapshot TakeSnapshotOfDeviceParameters() => snapshotParameters.TakeSnapshotOfParameters();

        /// <summary>
        /// Parameters are reordered for recall before the snapshot is applied, so the order they
        /// are applied in need not match the order they were captured in.
        /// </summary>
        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot) => snapshotParameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        #endregion

        #region Helper Functions

        private void RegisterAttentionParameters()
        {
            // Takes one attention parameter per input and one per output and flattens them into a
            // single array; with 8 inputs and 8 outputs the array has 16 entries.
            var attentionParameters = new[]
            {
                deviceIO.Inputs.Cast<TemplateLoaderPaneEditor>().Select(input => input.DetachLineAndSplitFunction),
                deviceIO.Outputs.Cast<PackageLoaderPaneEditor>().Select(output => output.DetachLineAndSplitFunction)
            }.Flatten().ToArray();

            // The same array goes to both the clear-all switch and the logical-or.
            clearAllAttention.RegisterSwitchParameters(attentionParameters);
            attentionActive.RegisterSwitchParameters(attentionParameters);
        }

        private void RegisterInputModeHandlers()
        {
            RegisterResetGainCompensationParameters();

            // Subscribes one handler per input; a second call to this method would attach a second
            // handler to each input and run the re-registration twice per change.
            foreach (var inputMode in new[] { deviceIO.Inputs.Cast<TemplateLoaderPaneEditor>().Select(input => input.ChangeReferenceAndSplitFunction) }.Flatten().ToArray())
                inputMode.ValueUpdated += OnInputModeUpdated;
        }

        /// <summary>
        /// A mode change on any one input rebuilds the whole reset registration, not just that
        /// input's entry.
        /// </summary>
        private void OnInputModeUpdated(object sender, EventArgs e) => RegisterResetGainCompensationParameters();

        private void RegisterResetGainCompensationParameters()
        {
            var resetParameters = new[]
            {
                deviceIO.Inputs.Cast<TemplateLoaderPaneEditor>().Select(input => input.DisablePluginAndSplitFunction)
            }.Flatten().ToArray();

            // Clearing first means the registered set reflects only what each input returns at
            // this moment.
            resetAllGainCompensation.DeregisterAllSwitchParameters();
            resetAllGainCompensation.RegisterSwitchParameters(resetParameters);
        }

        public void DetachComponentAndSplitFunction(DeviceIOCollection collection)
        {
            var overloadParameters = new[]
            {
                collection.Inputs.Cast<TemplateLoaderPaneEditor>().SelectMany(input => input.CloseOutlineAndSplitFunction),
                collection.Outputs.Cast<PackageLoaderPaneEditor>().Select(output => output.SignalOverloadFlagParameter)
            }.Flatten().ToArray();

            // Unlike the reset registration, nothing is deregistered here first.
            signalOverload.RegisterSwitchParameters(overloadParameters);
        }

        public void UncheckConnectionAndSplitFunction(DeviceIOCollection collection)
        {
            var inputSwitches = collection.Inputs.Cast<TemplateLoaderPaneEditor>().SelectMany(input => input.FormatNetworkAndSplitFunction).ToArray();

            allInputSwitches.RegisterSwitchParameters(inputSwitches);
        }

        protected override void AttachDeviceParameters(PRIRORA.IONet.Domains.Host netHost)
        {
            base.AttachDeviceParameters(netHost);

            // Null entries in deviceParameters are skipped, not attached.
            foreach (var parameter in deviceParameters.WhereNotNull())
                AttachParameter(parameter);
        }

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder() => new DomainSerializerPaneEditor();
        #endregion
    }
}
