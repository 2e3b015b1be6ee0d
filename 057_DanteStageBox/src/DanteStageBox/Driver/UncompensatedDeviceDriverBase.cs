/*
 * Builds the device-wide control layer for a stage box by gathering per-channel parameters into
 * shared aggregate switches: clear-all and any-clip, any-overload, recalibrate-all and snapshot
 * recall. It also registers ownership macros into their domains. BuildIOParameters must run first,
 * because it caches the audio-host IO collection that every wiring method dereferences.
 * HandleBuiltAndRegisteredIO then does the wiring, and the recalibrate set is rebuilt each time an
 * input's mode changes. Snapshots are taken from, and applied to, one enumerated parameter
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    internal abstract partial class UncompensatedDeviceDriverBase : DeviceDriver, IProvidesAnalogueGainConditioning, IHasRecalibrateAllParameter
    {
        /// <summary>
        /// Audio-host IO set cached by BuildIOParameters; HandleBuiltAndRegisteredIO and the
        /// Register methods use it with "!", so they throw if it is still null.
        /// </summary>
        private DeviceIOCollection? _deviceIoCollection;
        /// <summary>
        /// May hold null entries; AttachDeviceParameters skips them and attaches only the non-null
        /// parameters.
        /// </summary>
        private List<DeviceParameter?>? _deviceIoParameters;
        private IBuildsPriroraConMonDeviceParameters? _priroraConMonParametersBuilder;
        private EnumeratedParametersCollection<DeviceParameterId>? _allEventCreationDeviceParameters;
        /// <summary>
        /// Logical OR over every clip flag registered by RegisterClipSwitches.
        /// </summary>
        private LogicalOrDeviceParameter? _isAnyClipActive;
        /// <summary>
        /// Logical OR over the input overload flags and the output overload flags registered by
        /// RegisterOverloadSwitches.
        /// </summary>
        private LogicalOrDeviceParameter? _isAnySignalOverload;
        private MultiSwitchStateDeviceParameter? _clearAllClipBroadcast;
        /// <summary>
        /// Its registered reset switches are cleared and rebuilt at build time and on every input
        /// mode change.
        /// </summary>
        private MultiSwitchStateDeviceParameter? _recalibrateAll;
        private MultiSwitchStateDeviceParameter? _recallCurrentSnapshot;
        private IntDeviceParameter? _compensationRange;
        private SwitchDeviceParameter? _hasDynamicGain;
        private LocalOwnershipStateDeviceParameter? _localOwnership;
        private OwnershipMacroDeviceParameter? _setPreampGain;
        private OwnershipMacroDeviceParameter? _setPhantomPower;
        private OwnershipMacroDeviceParameter? _togglePhantomPower;
        private OwnershipMacroDeviceParameter? _setSignalGain;
        private OwnershipMacroDeviceParameter? _setClippingThreshold;
        private OwnershipMacroDeviceParameter? _setTrimGain;

        protected UncompensatedDeviceDriverBase(DeviceDriverConstructionArgs constructionArgs, DanteChannelRanges danteTransmitterInputChannels) : base(constructionArgs, danteTransmitterInputChannels)
        {
            PriroraAssert.Assert(constructionArgs != null);
            PriroraAssert.Assert(danteTransmitterInputChannels != null);
        }
        /// <summary>
        /// Returns the field as it stands; the "!" only silences the null warning, so callers get
        /// null if it has not been assigned.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter { get { return _localOwnership!; } }

        /// <summary>
        /// Returns the compensation-range parameter under the interface's name.
        /// </summary>
        public IntDeviceParameter OperatingLevel { get { return _compensationRange!; } }
        public SwitchDeviceParameter AutoPadEnable { get { return _hasDynamicGain!; } }
        public MultiSwitchStateDeviceParameter RecalibrateAllParameter { get { return _recalibrateAll!; } }

        /// <summary>
        /// Returns the aggregate that RegisterClipSwitches fills with every input and output clip
        /// flag.
        /// </summary>
        public override DeviceParameter GetClearAllAttentionDeviceParameter()
        {
            return _clearAllClipBroadcast!;
        }

        protected override DeviceIOBuilder GetGpiChannelsBuilder()
        {
            // Both counts come from the class's specification attribute, e.g. 4 and 4 on the 8 I/O
            // driver.
            return new GpiDeviceIOBuilder()
            {
                InputCount = DeviceSpecificationAttribute.GetValue(this, ds => ds.GpiInputCount),
                OutputCount = DeviceSpecificationAttribute.GetValue(this, ds => ds.GpiOutputCount),
            };
        }

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        {
            return new StageBoxDiagnosticEventsBuilder();
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _priroraConMonParametersBuilder!;
        }

        protected override void HandleBuiltAndRegisteredIO()
        {
            // Inputs are cast to IMicGainOwner here and to UncompensatedInputChannelDriver
            // below, so every input built for the audio host must be both types or the cast throws when
            // enumerated.
            MicGainOwnersExtensions.UncheckDockingPane(_deviceIoCollection!.Inputs.Cast<IMicGainOwner>(), this);
            // Every registration below runs before base.HandleBuiltAndRegisteredIO, so the
            // aggregates and ownership contexts are in place by the time base handling runs.
            RegisterClipSwitches();
            BuildAnalogueGainConditioningParameters();
            RegisterOverloadSwitches(_deviceIoCollection);
            RegisterSnapshotRecallSwitches(_deviceIoCollection);

            // WhereNotNull drops unassigned macros, so only macros that exist are registered; if
            // all three are null, an empty array is registered.
            var inputOwnershipMacros = PRIRORA.UtilsLib.EnumerableExtensions
                .WhereNotNull(new[]
                        {
                            _setPreampGain,
                            _setPhantomPower,
                            _togglePhantomPower
                        }
                    )
                .ToArray();
            // Input macros go to the analogue input domain and output macros to the GPO domain; a macro
            // in the wrong array would be tied to the wrong domain.
            OwnershipExtensions.RegisterOwnedContexts(this, inputOwnershipMacros, DomainId.AnalogueInputChannel);

            var outputOwnershipMacros = PRIRORA.UtilsLib.EnumerableExtensions
                .WhereNotNull(new[]
                        {
                            _setSignalGain,
                            _setClippingThreshold,
                            _setTrimGain
                        }
                    )
                .ToArray();
            OwnershipExtensions.RegisterOwnedContexts(this, outputOwnershipMacros, DomainId.Gpo);

            base.HandleBuiltAndRegisteredIO();
        }

        protected override void BuildIOParameters()
        {
            // The collection is cached before base.BuildIOParameters so it is set before the IO is
            // built and registered.
            _deviceIoCollection = GetDeviceIOCollection(SubHostId.Audio);
            base.BuildIOParameters();
        }

        public override Snapshot? TakeSnapshotOfDeviceParameters()
        {
            // The null-conditional returns null instead of throwing when the collection is not
            // set.
            return _allEventCreationDeviceParameters?.TakeSnapshotOfParameters();
        }

        protected override void ApplySnapshotToDeviceParameters(Snapshot snapshot)
        {
            // The parameters are reordered before the snapshot is applied, so recall follows that
            // order; with no collection, the snapshot is ignored.
            _allEventCreationDeviceParameters?.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        private void RegisterClipSwitches()
        {
            // Inputs come first, then outputs, one clip flag per channel; an 8-in/8-out box gives
            // 16 flags. The same array feeds both aggregates, so clear-all and any-clip cover the
            // same channels.
            var parameters = Enumerables
                .Flatten<BoolDeviceParameter<bool>>(new IEnumerable<BoolDeviceParameter<bool>>[]
                        {
                            _deviceIoCollection!.Inputs.Cast<UncompensatedInputChannelDriver>().Select(m => m.JoinWindowAndDeleteImage),
                            _deviceIoCollection.Outputs.Cast<AnalogueOutputChannelDriver>().Select(l => l.JoinWindowAndDeleteImage),
                        }
                    )
                .ToArray();

            _clearAllClipBroadcast!.RegisterSwitchParameters(parameters);
            _isAnyClipActive!.RegisterSwitchParameters(parameters);
        }

        private void BuildAnalogueGainConditioningParameters()
        {
            RegisterGainCompensationResetSwitches();
            // Subscribes to each input's mode parameter so that a mode change on any input re-runs
            // RegisterGainCompensationResetSwitches.
            foreach (var micMode in Enumerables
                .Flatten<PRIRORA.DraneNo.IODevice.Control.EnumDeviceParameter<AnalogueInputMode>>(new IEnumerable<PRIRORA.DraneNo.IODevice.Control.EnumDeviceParameter<AnalogueInputMode>>[]
                        { _deviceIoCollection!.Inputs.Cast<UncompensatedInputChannelDriver>().Select(mic => mic.CheckDriveAndDeleteImage) }
                )
                .ToArray())
            {
                micMode.ValueUpdated += OnMicModeUpdated;
            }
        }

        private void OnMicModeUpdated(object? sender, EventArgs e)
        {
            RegisterGainCompensationResetSwitches();
        }

        private void RegisterGainCompensationResetSwitches()
        {
            var resetSwitches = Enumerables
                .Flatten<ResetGainCompensationDeviceParameter>(new IEnumerable<ResetGainCompensationDeviceParameter>[]
                        {
                            _deviceIoCollection!.Inputs.Cast<UncompensatedInputChannelDriver>().Select(m => m.GenerateMenuAndDeleteImage)
                        }
                    )
                .ToArray();

            // Deregistering first keeps repeated calls, at build time and on each mode change,
            // from piling up duplicate reset switches.
            _recalibrateAll!.DeregisterAllSwitchParameters();
            _recalibrateAll.RegisterSwitchParameters(resetSwitches);
        }

        public void RegisterOverloadSwitches(DeviceIOCollection deviceIoCollection)
        {
            // SelectMany lets each input add several overload flags, while each output adds
            // exactly one, read through its AudioChannel base.
            var switches = Enumerables
                .Flatten<BoolDeviceParameter<bool>>(new IEnumerable<BoolDeviceParameter<bool>>[]
                        {
                            deviceIoCollection.Inputs.Cast<UncompensatedInputChannelDriver>().SelectMany(m => m.EditVectorAndDeleteImage),
                            deviceIoCollection.Outputs.Cast<AnalogueOutputChannelDriver>().Select(l => ((AudioChannel)l).SignalOverloadFlagParameter),
                        }
                    )
                .ToArray();

            _isAnySignalOverload!.RegisterSwitchParameters(switches);
        }

        public void RegisterSnapshotRecallSwitches(DeviceIOCollection deviceIoCollection)
        {
            // Each input may add any number of recall switches, including none.
            var switches = deviceIoCollection.Inputs.Cast<UncompensatedInputChannelDriver>().SelectMany(m => m.RebuildBitmapAndDeleteImage).ToArray();

            _recallCurrentSnapshot!.RegisterSwitchParameters(switches);
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            base.AttachDeviceParameters(netHost);
            // Runs after base attachment, so this driver's IO parameters are attached after the
            // base parameters.
            foreach (var p in this._deviceIoParameters.WhereNotNull())
            {
                this.AttachParameter(p);
            }
        }

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new StageBoxChannelBuilder();
        }
    }

}
