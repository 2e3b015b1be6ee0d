/*
 * Drives one analogue input channel of a slot. A static factory creates the channels by sub-index,
 * and each channel gets its parameters only when BuildParameters runs. That method keeps the name,
 * label, meter and clip-flag parameters, links the level clip flag to the meter slot, and creates
 * the ownership enforcer and the parameter builder. It then attaches every parameter. The
 * ownership, snapshot and builder members all read fields set there, so they return null, or
 * throw, until it has run. Dispose releases the ownership enforcer.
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
    internal sealed class AnalogueInputChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable<AnalogueInputParameterId>
    {
        /// <summary>
        /// The field is static, so every channel of this type reports under one trace name through
        /// Trace.
        /// </summary>
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputChannelDriver");

        private IBuildsPriroraConMonDeviceParameters _paramsBuilder;
        private SignalOverloadFlagDeviceParameter _signalPresentParameter;
        private LatchingFlagDeviceParameter _overloadLatchParameter;
        private LocalOwnershipEnforcer _ownershipEnforcer;
        private EnumeratedParametersCollection<AnalogueInputParameterId> _snapshotParams;
        private StringDeviceParameter _nameParameter;
        private StringDeviceParameter _labelParameter;

        public static AnalogueInputChannelDriver[] AddAndAddress(Slot slot, ushort count, ushort firstIndex = 1)
        {
            // Sub-indices run from firstIndex for count values: count 4 with firstIndex 1 gives
            // channels 1 to 4, and count 0 gives an empty array. The channels come back without
            // parameters, and BuildParameters must run on each one before the members that read
            // its fields are used.
            return Enumerable.Range(firstIndex, count).Select(subIndex => new AnalogueInputChannelDriver(slot, subIndex)).ToArray();
        }

        private AnalogueInputChannelDriver(Slot slot, int subIndex)
            : base(new AudioChannelDomainsBuilder(slot, subIndex, 1, IoStyle.Input))
        {
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            // Throws a NullReferenceException until BuildParameters has created the enforcer.
            get { return _ownershipEnforcer.OwnershipContext; }
        }

        protected override String ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.AnalogueInput."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _paramsBuilder;
        }

        EnumeratedParametersCollection<AnalogueInputParameterId> ISnapshottable<AnalogueInputParameterId>.SnapshotParameters
        {
            get { return _snapshotParams; }
        }

        /// <summary>
        /// The non-generic snapshot members forward to the TakeSnapshot and ApplySnapshot reachable
        /// from this channel, so both interfaces share one implementation.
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

        public IEnumerable<BoolDeviceParameter<Boolean>> SignalDetectionFlags
        {
            // Builds a new two-element array on each read, with the signal-present flag first and
            // the latch second. Both entries are null before BuildParameters.
            get { return new BoolDeviceParameter<Boolean>[] { _signalPresentParameter, _overloadLatchParameter }; }
        }

        /// <summary>
        /// Builds the channel's parameters (<see cref="AnalogueInputParameterId"/>): its clip flags on its
        /// level, and its own ownership of the parameters subject to it.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // Builds one parameter per AnalogueInputParameterId. The same collection is kept as
            // the snapshot set and is attached below, so snapshots cover exactly the attached
            // parameters. Each cast that follows throws InvalidCastException if the builder made
            // another type for that id.
            var parameters = _snapshotParams = ParameterRangeBuilder.Instance.BuildParameters<AnalogueInputParameterId>(this);
            _nameParameter = (StringDeviceParameter)parameters[AnalogueInputParameterId.Name];
            _labelParameter = (StringDeviceParameter)parameters[AnalogueInputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[AnalogueInputParameterId.Level];
            SignalOverloadFlagParameter = _signalPresentParameter = (SignalOverloadFlagDeviceParameter)parameters[AnalogueInputParameterId.LevelClipFlag];
            // Links the clip flag to the meter slot assigned two lines above, so this line must
            // stay after that assignment.
            _signalPresentParameter.MeterSlotParameter = MeterSlotParameter;
            _overloadLatchParameter = (LatchingFlagDeviceParameter)parameters[AnalogueInputParameterId.SignalClipFlag];
            // The ownership context finds parameters by id through the lambda, which captures this
            // collection.
            _ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<AnalogueInputParameterId>(
                (LocalOwnershipStateDeviceParameter)parameters[AnalogueInputParameterId.LocalOwnership], NetDomains, id => parameters[id]));
            _paramsBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueInputParameterId>(parameters, Number, OwnershipDomainId);

            // The propagation policy is set on the list before it is attached. The name is
            // refreshed only after the parameters are attached, and the base builds last.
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
                    // The enforcer is released only on managed disposal, and finally makes sure
                    // the base is disposed even if that call throws.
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
