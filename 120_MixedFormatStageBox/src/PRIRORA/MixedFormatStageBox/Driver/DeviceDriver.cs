using System.Collections.Generic;
using System.Linq;
using MixedFormatStageBox.Driver;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    /// <summary>
    /// Base driver for the Mixed Format Stageboxes.
    /// </summary>
    public abstract class DeviceDriver : PriroraDanteDeviceDriver, IOwnable
    {
        /// <summary>
        /// Holds the analogue IO collection that HandleBuiltAndRegisteredIO passes to the
        /// global-parameter and clip-handling setup.
        /// </summary>
        private DeviceIOCollection analogueInputs;
        private LocalOwnershipEnforcer ownershipEnforcer;
        private List<DeviceParameter> deviceParameters;
        private IBuildsPriroraConMonDeviceParameters parametersBuilder;
        private EnumeratedParametersCollection<DeviceParameterId> snapshotParameters;
        private LogicalOrDeviceParameter globalClipIndicator;
        private OwnershipMacroDeviceParameter firstAnalogueOwnershipMacro;
        private OwnershipMacroDeviceParameter secondAnalogueOwnershipMacro;
        private OwnershipMacroDeviceParameter thirdAnalogueOwnershipMacro;
        private OwnershipMacroDeviceParameter firstAesOwnershipMacro;
        private OwnershipMacroDeviceParameter secondAesOwnershipMacro;
        private OwnershipMacroDeviceParameter thirdAesOwnershipMacro;
        private LocalOwnershipStateDeviceParameter localOwnershipState;
        private IntDeviceParameter globalInputParameter;

        #region Construction and Setup

        /// <summary>
        /// Constructs a new instance of <see cref="DeviceDriver"/>.
        /// </summary>
        /// <param name="host">The host upon which this device should run.</param>
        /// <param name="indexOnHost">
        /// The index of the device instance.
        /// </param>
        protected DeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
            // Runs at the end of construction, after the base constructor has finished.
            FinishInit();
        }

        #endregion

        #region IOwnable Members

        IOwnershipContext IOwnable.OwnershipContext
        {
            get { return ownershipEnforcer.OwnershipContext; }
        }

        #endregion

        #region DeviceDriver Members

        /// <summary>
        /// Get the parameter name prefix used for all parameters
        /// named after this driver implementation.
        /// </summary>
        public override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.Device."; }
        }

        /// <summary>
        /// The explicit local ownership parameter property.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter
        {
            get { return localOwnershipState; }
        }

        /// <summary>
        /// Returns a name for the specific sub-host.
        /// </summary>
        /// <param name="subHostId">The specific sub-host.</param>
        /// <returns>
        /// A name for the specific sub-host of this device's host.
        /// </returns>
        protected override string NameFromSubHostId(SubHostId subHostId)
        {
            // Only the analogue sub-host gets a name of its own; every other sub-host keeps the
            // name the base class gives it.
            return subHostId == SubHostId.Audio
                ? "Analogue"
                : base.NameFromSubHostId(subHostId);
        }
        
        /// <summary>
        /// Gets the number of audio inputs that this device has.
        /// </summary>
        /// <returns>The number of audio inputs that this device has.</returns>
        protected override ushort GetAudioInputCount()
        {
            // The count comes from the DeviceSpecificationAttribute on the concrete type, so each
            // subclass sets its size by attribute rather than by override.
            return DeviceSpecificationAttribute.GetValue(this, attr => attr.AudioInputCount);
        }

        /// <summary>
        /// Gets an <see cref="AudioDeviceIOBuilder"/> for the analogue channels of this device.
        /// </summary>
        /// <returns>An <see cref="AudioDeviceIOBuilder"/> for the analogue channels of this device.</returns>
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            // Lists which inputs have a mic stage; inputs not in this array are treated as
            // line-only.
            ushort[] inputsWithMic = DeviceSpecificationAttribute.GetValue(this, attr => attr.AudioInputsWithMic);
            // Decides whether the line-only inputs still get a gain control.
            bool lineOnlyInputsHaveGain = DeviceSpecificationAttribute.GetValue(this, attr => attr.LineOnlyInputsHaveGain);
            return new AnalogueAudioDeviceIOBuilder { InputsWithMic = inputsWithMic, LineOnlyInputsHaveGain = lineOnlyInputsHaveGain };
        }
        
        /// <summary>
        /// Gets an <see cref="AudioDeviceIOBuilder"/> for the AES format channels of this device.
        /// </summary>
        /// <returns>An <see cref="AudioDeviceIOBuilder"/> for the AES format channels of this device.</returns>
        protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
        {
            return new AesAudioDeviceIOBuilder();
        }

        /// <summary>
        ///   Gets a <see cref="DeviceIOBuilder" /> for the GPI/GPO digital splits to be be built.
        /// </summary>
        /// <returns>A <see cref="DeviceIOBuilder" /> for the GPI/GPO digital splits to be be built.</returns>
        protected override DeviceIOBuilder GetGpiChannelsBuilder()
        {
            // The counts and the ownership flag for the GPI/GPO channels all come from the device
            // specification, so a model with zero GPIs or GPOs is built with none.
            return new CountedDeviceIOBuilder
                {
                    InputCount = DeviceSpecificationAttribute.GetValue(this, attr => attr.GpiInputCount),
                    OutputCount = DeviceSpecificationAttribute.GetValue(this, attr => attr.GpiOutputCount),
                    OutputsHaveOwnership = DeviceSpecificationAttribute.GetValue(this, attr => attr.GposHaveOwnership)
                };
        }

        /// <summary>
        /// Returns an object to provide audio input channel drivers.
        /// </summary>
        /// <returns>An object to provide audio input channel drivers.</returns>
        public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers()
        {
            return new InputAudioChannelDriversProvider(this);
        }

        /// <summary>
        /// Returns an object to provide audio output channel drivers.
        /// </summary>
        /// <returns>An object to provide audio output channel drivers.</returns>
        public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers()
        {
            return new OutputAudioChannelDriversProvider(this);
        }
        
        /// <summary>
        /// Gets the <see cref="IBuildsPriroraConMonDeviceParameters"/> of this device.
        /// </summary>
        /// <returns>A <see cref="IBuildsPriroraConMonDeviceParameters"/>.</returns>
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return parametersBuilder;
        }

        /// <summary>
        /// Builds the device's own parameters (<see cref="DeviceParameterId"/>): the operating level that the
        /// analogue inputs' gain ranges follow, the clip indicator, the ownership state and the channel and GPO
        /// ownership macros. Runs before the IO is built.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
            var parameters = snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<DeviceParameterId>(this);
            globalInputParameter = (IntDeviceParameter)parameters[DeviceParameterId.OperatingLevel];
            globalClipIndicator = (LogicalOrDeviceParameter)parameters[DeviceParameterId.AnySignalClipped];
            localOwnershipState = (LocalOwnershipStateDeviceParameter)parameters[DeviceParameterId.LocalOwnership];
            firstAnalogueOwnershipMacro = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnAllUnownedChannels];
            secondAnalogueOwnershipMacro = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnOrTakeAllChannels];
            thirdAnalogueOwnershipMacro = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.ReleaseAllOwnedChannels];
            firstAesOwnershipMacro = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnAllUnownedGpos];
            secondAesOwnershipMacro = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnOrTakeAllGpos];
            thirdAesOwnershipMacro = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.ReleaseAllOwnedGpos];
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DeviceParameterId>(
                localOwnershipState, new PRIRORA.IONet.Domains.Domain[0], id => parameters[id]));
            parametersBuilder = new PriroraConMonDeviceParametersBuilder<DeviceParameterId>(parameters);
            deviceParameters = parameters.Values.ToList();
            deviceParameters.ConfigureStatePropagationPolicy();

            base.BuildDeviceParameters();
        }

        /// <summary>
        /// Called after the IO has been created and registered.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            // A model with no analogue inputs skips the global-parameter and clip setup, because
            // there is nothing to attach them to.
            if (GetAudioInputCount() > 0)
            {
                analogueInputs = GetDeviceIOCollection(SubHostId.Audio);
                AttachGlobalParametersToAnalogueInputs(analogueInputs);
                ConfigureGlobalAudioSignalClipHandling(analogueInputs);
            }

            // Null macros are dropped, so a model that lacks one of the three still registers the
            // ones it has.
            OwnershipMacroDeviceParameter[] analogueOwnershipParameters = new[] {
                firstAnalogueOwnershipMacro, secondAnalogueOwnershipMacro, thirdAnalogueOwnershipMacro
            }
                .WhereNotNull()
                .ToArray();
            // The same analogue macro set is registered for both the analogue and the digital input
            // channel domains, so ownership in either domain is governed by these macros.
            global::MixedFormatStageBox.Driver.OwnershipExtensions.RegisterOwnership(this, analogueOwnershipParameters, DomainId.AnalogueInputChannel);
            global::MixedFormatStageBox.Driver.OwnershipExtensions.RegisterOwnership(this, analogueOwnershipParameters, DomainId.DigitalInputChannel);
            
            // The AES macros are handled only in the GPO domain, apart from the channel domains.
            OwnershipMacroDeviceParameter[] aesOwnershipParameters = new[] { firstAesOwnershipMacro, secondAesOwnershipMacro, thirdAesOwnershipMacro }
                .WhereNotNull()
                .ToArray();
            global::MixedFormatStageBox.Driver.OwnershipExtensions.RegisterOwnership(this, aesOwnershipParameters, DomainId.Gpo);

            // The base is called last, after the global parameters and ownership macros are in
            // place.
            base.HandleBuiltAndRegisteredIO();
        }

        /// <summary>
        /// Creates and registers the AES digital input pairs.
        /// </summary>
        private void BuildAndAttachDigitalInputPairs()
        {
            // ReSharper disable once PossibleLossOfFraction
            ushort digitalInputPairsCount = (ushort)(DeviceSpecificationAttribute.GetValue(this, attr => attr.AesInputCount) / 2);
            // An odd AES count rounds down, for example 5 inputs give 2 pairs; a count below 2
            // gives 0 pairs, and then no pair collection is built.
            if (digitalInputPairsCount != 0)
            {
                // The builder is disposed once the collection has been built and attached.
                using (var builder = new DigitalInputPairBuilder { Count = digitalInputPairsCount })
                    BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitch, builder);
            }
        }

        /// <summary>
        /// Builds and registers the miscellaneous IO.
        /// </summary>
        protected override void BuildAndRegisterMiscIO()
        {
            BuildAndAttachDigitalInputPairs();
        }

        /// <summary>
        /// Return the snapshot of device parameters. 
        /// </summary>
        /// <returns>Snapshot of device parameters</returns>
        public override Snapshot TakeSnapshotOfDeviceParameters()
        {
            // When no snapshot parameters exist, the result is null rather than an empty snapshot.
            return snapshotParameters == null ? null : snapshotParameters.TakeSnapshotOfParameters();
        }

        /// <summary>
        /// Apply the snapshot of device parameters.
        /// </summary>
        /// <param name="snapshot">The snapshot of device parameters</param>
        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot)
        {
            if (snapshotParameters == null)
                return;
            // Parameters are reordered before recall, so values that depend on others are applied
            // after the values they rely on.
            snapshotParameters
                .OrderForSnapshotRecall()
                .ApplySnapshot(snapshot);
        }

        /// <summary>
        /// Attach device parameters to the Net Host.
        /// </summary>
        /// <param name="netHost">Net Host</param>
        protected override void AttachDeviceParameters(Host netHost)
        {
            base.AttachDeviceParameters(netHost);
            // Null entries are skipped, so optional parameters that were not created are never
            // attached.
            foreach (var parameter in deviceParameters.WhereNotNull()) AttachParameter(parameter);
        }

        /// <summary>
        /// Attaches/registers the global parameters to the analogue inputs.
        /// </summary>
        /// <param name="analogueIO">The analogue inputs/outputs.</param>
        protected void AttachGlobalParametersToAnalogueInputs(DeviceIOCollection analogueIO)
        {
            // The same single global input parameter is shared by every matching analogue input.
            var swapper = globalInputParameter;

            // Only inputs of these two types take the global parameter; any other input type is
            // left out.
            foreach (var input in analogueIO.Inputs.OfType<AnalogueInputWithLineGainChannelDriver>())
            {
                input.ConfigureGainRangeModifiers(swapper);
            }

            foreach (var input in analogueIO.Inputs.OfType<AnalogueInputWithMicChannelDriver>())
            {
                input.ConfigureGainRangeModifiers(swapper);
            }
        }
        
        /// <summary>
        /// Configure global audio signal's clip handling for the analogue inputs.
        /// </summary>
        /// <param name="analogueIO">The analogue inputs/outputs.</param>
        protected void ConfigureGlobalAudioSignalClipHandling(DeviceIOCollection analogueIO)
        {
            // Gathers the input clip flags and the AES output overload flags into one list that
            // drives a single clip indicator.
            BoolDeviceParameter<bool>[] boolDeviceParameters = Enumerables
                .Flatten(
                    analogueIO.Inputs.OfType<AnalogueInputWithMicChannelDriver>().SelectMany(c => c.SignalDetectionFlags),
                    analogueIO.Inputs.OfType<AnalogueInputChannelDriver>().SelectMany(c => c.SignalDetectionFlags),
                    analogueIO.Inputs.OfType<AnalogueInputWithLineGainChannelDriver>().SelectMany(c => c.SignalDetectionFlags),
                    analogueIO.Outputs.OfType<DigitalOutputChannelDriver>().Select(c => c.SignalOverloadFlagParameter))
                .ToArray();

            // The indicator is a logical OR, so it is on while any one of the registered flags is
            // set.
            globalClipIndicator.RegisterSwitchParameters(boolDeviceParameters);
        }
        #endregion

        public override IEnumerable<IMeterable> MeteredComponents
        {
            get
            {
                // Input and output routing-mapped channels are metered together, inputs first.
                return GetInputAudioChannelDrivers().RoutingMappedChannels
                    .Concat(GetOutputAudioChannelDrivers().RoutingMappedChannels).Cast<IMeterable>();
            }
        }
    }
}
