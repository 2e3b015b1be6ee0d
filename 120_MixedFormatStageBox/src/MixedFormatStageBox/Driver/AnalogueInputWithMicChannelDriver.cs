/*
 * Drives one analogue input channel that has a mic gain and an input mode. As in the other input
 * drivers, BuildParameters creates the full parameter set, keeps the name, label, meter and
 * clip-flag parameters, sets up ownership and the parameter builder, and attaches everything. It
 * also wraps the mic gain in a GainAdjustmentHandler tied to MicGain.ConfigureMicGainRange. It
 * hands the mode parameter, together with every parameter whose id carries MicModeOnlyAttribute,
 * to a MicModeAutoReadOnlyHandler. All of these fields exist only after BuildParameters. Dispose
 * releases that handler and then the ownership enforcer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AnalogueInputWithMicChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable<AnalogueInputWithMicParameterId>
    {
        /// <summary>
        /// The field is static, so every mic channel shares one trace name.
        /// </summary>
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithMicChannelDriver");

        private IBuildsPriroraConMonDeviceParameters _paramsBuilder;
        /// <summary>
        /// Watched by the handler kept in _throttle together with the mic-only parameters.
        /// </summary>
        private AnalogueInputModeDeviceParameter _inputModeParameter;
        private SignalOverloadFlagDeviceParameter _signalPresentParameter;
        private LatchingFlagDeviceParameter _overloadLatchParameter;
        private GainAdjustmentHandler _micGainModifier;
        /// <summary>
        /// Typed only as IDisposable. Its single use after construction is the Dispose call, which
        /// comes before the enforcer's.
        /// </summary>
        private IDisposable _throttle;
        private LocalOwnershipEnforcer _ownershipEnforcer;
        private EnumeratedParametersCollection<AnalogueInputWithMicParameterId> _snapshotParams;
        private StringDeviceParameter _nameParameter;
        private StringDeviceParameter _labelParameter;

        public static AnalogueInputWithMicChannelDriver[] AddAndAddress(Slot slot, ushort count, ushort firstIndex = 1)
        {
            // Sub-indices start at firstIndex, which defaults to 1, and run for count values. A
            // count of 0 gives an empty array.
            return Enumerable.Range(firstIndex, count).Select(subIndex => new AnalogueInputWithMicChannelDriver(slot, subIndex)).ToArray();
        }

        private AnalogueInputWithMicChannelDriver(Slot slot, int subIndex)
            : base(new AudioChannelDomainsBuilder(slot, subIndex, 1, IoStyle.Input))
        {
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            // Throws a NullReferenceException until BuildParameters creates the enforcer.
            get { return _ownershipEnforcer.OwnershipContext; }
        }

        protected override String ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.AnalogueInputWithMic."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _paramsBuilder;
        }

        EnumeratedParametersCollection<AnalogueInputWithMicParameterId> ISnapshottable<AnalogueInputWithMicParameterId>.SnapshotParameters
        {
            get { return _snapshotParams; }
        }

        /// <summary>
        /// Forwards to the TakeSnapshot and ApplySnapshot reachable from this channel, so both
        /// snapshot interfaces share one implementation.
        /// </summary>
        Dictionary<Object, Object> ISnapshottable.TakeSnapshot()
        {
            return this.TakeSnapshot();
        }

        Boolean ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            return this.ApplySnapshot(snapshot);
        }

        public override StringDeviceParameter NameParameter
        {
            get { return _nameParameter; }
        }

        public override StringDeviceParameter LabelParameter
        {
            get { return _labelParameter; }
        }

        /// <summary>
        /// Set once in BuildParameters and passed into the gain handler there.
        /// </summary>
        internal GainDeviceParameter MicGainParameter { get; private set; }

        /// <summary>
        /// Assigned in BuildParameters from the Pad id.
        /// </summary>
        private SwitchDeviceParameter PadParameter { get; set; }

        public void ConfigureGainRangeModifiers(IntDeviceParameter gainIncrement)
        {
            // Sends null for the first modifier and only the gain-increment parameter. Calling
            // this before BuildParameters throws because the handler is still null.
            _micGainModifier.ConfigureDeviceGainRangeModifiers(null, gainIncrement);
        }

        public IEnumerable<BoolDeviceParameter<Boolean>> SignalDetectionFlags
        {
            // Builds a new two-element array on each read, with the signal-present flag first and
            // the latch second.
            get { return new BoolDeviceParameter<Boolean>[] { _signalPresentParameter, _overloadLatchParameter }; }
        }

        /// <summary>
        /// Builds the channel's parameters (<see cref="AnalogueInputWithMicParameterId"/>): its mic gain, whose
        /// range the device's operating level shifts (<see cref="ConfigureGainRangeModifiers"/>), the mic-only
        /// switches that line mode makes read-only, its clip flags, and its own ownership of the parameters
        /// subject to it.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // Builds one parameter per AnalogueInputWithMicParameterId and keeps the collection as
            // the snapshot set. Each cast below throws InvalidCastException if an id maps to
            // another type.
            var parameters = _snapshotParams = ParameterRangeBuilder.Instance.BuildParameters<AnalogueInputWithMicParameterId>(this);
            _nameParameter = (StringDeviceParameter)parameters[AnalogueInputWithMicParameterId.Name];
            _labelParameter = (StringDeviceParameter)parameters[AnalogueInputWithMicParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[AnalogueInputWithMicParameterId.Level];
            SignalOverloadFlagParameter = _signalPresentParameter = (SignalOverloadFlagDeviceParameter)parameters[AnalogueInputWithMicParameterId.LevelClipFlag];
            // Links the clip flag to the meter slot assigned just above, so this order must hold.
            _signalPresentParameter.MeterSlotParameter = MeterSlotParameter;
            _overloadLatchParameter = (LatchingFlagDeviceParameter)parameters[AnalogueInputWithMicParameterId.SignalClipFlag];
            // The mode and mic gain parameters must be set before the two handlers below, which
            // receive them.
            _inputModeParameter = (AnalogueInputModeDeviceParameter)parameters[AnalogueInputWithMicParameterId.Mode];
            MicGainParameter = (GainDeviceParameter)parameters[AnalogueInputWithMicParameterId.MicGain];
            PadParameter = (SwitchDeviceParameter)parameters[AnalogueInputWithMicParameterId.Pad];
            _micGainModifier = new GainAdjustmentHandler(MicGainParameter, MicGain.ConfigureMicGainRange);
            // GetFromEnumEntries pairs each enum id with its MicModeOnlyAttribute. Ids without the
            // attribute have a null Value and are left out, and the rest are looked up in this
            // collection and passed to the handler as an array.
            _throttle = new MicModeAutoReadOnlyHandler(_inputModeParameter,
                AttributeHelpers.GetFromEnumEntries<AnalogueInputWithMicParameterId, PRIRORA.DraneNo.PriroraVendor.Annotations.MicModeOnlyAttribute>()
                    .Where(entry => entry.Value != null).Select(entry => parameters[entry.Key]).ToArray());
            // The ownership context finds parameters by id through a lambda that captures this
            // collection.
            _ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<AnalogueInputWithMicParameterId>(
                (LocalOwnershipStateDeviceParameter)parameters[AnalogueInputWithMicParameterId.LocalOwnership], NetDomains, id => parameters[id]));
            _paramsBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueInputWithMicParameterId>(parameters, Number, OwnershipDomainId);

            // The propagation policy is set on the list before the parameters are attached. The
            // name is refreshed after attaching, and the base builds last.
            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        public override SeverityTraceSource Trace
        {
            get { return _trace; }
        }

        public override DomainId? OwnershipDomainId
        {
            get { return DomainId.AnalogueInputChannel; }
        }

        protected override void Dispose(Boolean disposing)
        {
            try
            {
                if (disposing)
                {
                    // The read-only handler is disposed before the enforcer. If it throws, the
                    // enforcer is skipped, but finally still disposes the base.
                    _throttle.Dispose();
                    _ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
