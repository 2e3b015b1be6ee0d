/*
 * Drives one analogue input channel that has a line gain. Its factory, explicit ownership and
 * snapshot members, name and label work as they do for the plain analogue input. BuildParameters
 * additionally picks out the line gain parameter and wraps it in a GainAdjustmentHandler tied to
 * LineGain.ConfigureLineGainRange. ConfigureGainRangeModifiers later feeds that handler a
 * gain-increment parameter. Every field is set in BuildParameters, so the other members depend on
 * it having run first. Dispose releases the ownership enforcer.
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
    internal sealed class AnalogueInputWithLineGainChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable<AnalogueInputWithLineGainParameterId>
    {
        /// <summary>
        /// The field is static, so every line-gain channel shares one trace name.
        /// </summary>
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithLineGainChannelDriver");

        private IBuildsPriroraConMonDeviceParameters _paramsBuilder;
        private SignalOverloadFlagDeviceParameter _signalPresentParameter;
        private LatchingFlagDeviceParameter _overloadLatchParameter;
        /// <summary>
        /// Stays null until BuildParameters, and ConfigureGainRangeModifiers calls through it.
        /// </summary>
        private GainAdjustmentHandler _lineGainModifier;
        private LocalOwnershipEnforcer _ownershipEnforcer;
        private EnumeratedParametersCollection<AnalogueInputWithLineGainParameterId> _snapshotParams;
        private StringDeviceParameter _nameParameter;
        private StringDeviceParameter _labelParameter;

        public static AnalogueInputWithLineGainChannelDriver[] AddAndAddress(Slot slot, ushort count, ushort firstIndex = 1)
        {
            // Sub-indices run from firstIndex for count values: firstIndex 5 with count 3 gives
            // channels 5, 6 and 7. Each channel still needs BuildParameters.
            return Enumerable.Range(firstIndex, count).Select(subIndex => new AnalogueInputWithLineGainChannelDriver(slot, subIndex)).ToArray();
        }

        private AnalogueInputWithLineGainChannelDriver(Slot slot, int subIndex)
            : base(new AudioChannelDomainsBuilder(slot, subIndex, 1, IoStyle.Input))
        {
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            // Throws a NullReferenceException if read before BuildParameters creates the enforcer.
            get { return _ownershipEnforcer.OwnershipContext; }
        }

        protected override String ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.AnalogueInputWithLine."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _paramsBuilder;
        }

        EnumeratedParametersCollection<AnalogueInputWithLineGainParameterId> ISnapshottable<AnalogueInputWithLineGainParameterId>.SnapshotParameters
        {
            get { return _snapshotParams; }
        }

        /// <summary>
        /// Forwards to the TakeSnapshot and ApplySnapshot reachable from this channel, so both the
        /// generic and the non-generic interface share one implementation.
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
        /// Assigned once in BuildParameters. The private setter leaves other classes only able to
        /// read it.
        /// </summary>
        internal GainDeviceParameter LineGainParameter { get; private set; }

        public void ConfigureGainRangeModifiers(IntDeviceParameter gainIncrement)
        {
            // Passes null as the first modifier and only the gain-increment parameter. Calling
            // this before BuildParameters throws a NullReferenceException because the handler does
            // not exist yet.
            _lineGainModifier.ConfigureDeviceGainRangeModifiers(null, gainIncrement);
        }

        public IEnumerable<BoolDeviceParameter<Boolean>> SignalDetectionFlags
        {
            // Builds a new array on every read, with the signal-present flag first and the latch
            // second.
            get { return new BoolDeviceParameter<Boolean>[] { _signalPresentParameter, _overloadLatchParameter }; }
        }

        /// <summary>
        /// Builds the channel's parameters (<see cref="AnalogueInputWithLineGainParameterId"/>): its line gain,
        /// whose range the device's operating level shifts (<see cref="ConfigureGainRangeModifiers"/>), its clip
        /// flags, and its own ownership of the parameters subject to it.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // Builds one parameter per AnalogueInputWithLineGainParameterId and keeps the
            // collection as the snapshot set. The casts below throw InvalidCastException if an id
            // maps to another type.
            var parameters = _snapshotParams = ParameterRangeBuilder.Instance.BuildParameters<AnalogueInputWithLineGainParameterId>(this);
            _nameParameter = (StringDeviceParameter)parameters[AnalogueInputWithLineGainParameterId.Name];
            _labelParameter = (StringDeviceParameter)parameters[AnalogueInputWithLineGainParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[AnalogueInputWithLineGainParameterId.Level];
            SignalOverloadFlagParameter = _signalPresentParameter = (SignalOverloadFlagDeviceParameter)parameters[AnalogueInputWithLineGainParameterId.LevelClipFlag];
            // Ties the clip flag to the meter slot, so this line must stay after the
            // MeterSlotParameter assignment.
            _signalPresentParameter.MeterSlotParameter = MeterSlotParameter;
            _overloadLatchParameter = (LatchingFlagDeviceParameter)parameters[AnalogueInputWithLineGainParameterId.SignalClipFlag];
            // The line gain parameter has to be set before the handler on the next line, which
            // receives it.
            LineGainParameter = (GainDeviceParameter)parameters[AnalogueInputWithLineGainParameterId.LineGain];
            _lineGainModifier = new GainAdjustmentHandler(LineGainParameter, LineGain.ConfigureLineGainRange);
            // The ownership context resolves parameters by id through a lambda that captures this
            // collection.
            _ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<AnalogueInputWithLineGainParameterId>(
                (LocalOwnershipStateDeviceParameter)parameters[AnalogueInputWithLineGainParameterId.LocalOwnership], NetDomains, id => parameters[id]));
            _paramsBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueInputWithLineGainParameterId>(parameters, Number, OwnershipDomainId);

            // The propagation policy is configured on the list before the parameters are attached.
            // The name is refreshed afterwards, and the base builds last.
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
                    // The enforcer is released only on managed disposal. The finally block still
                    // disposes the base if this call throws.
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
