/*
 * Drives one analogue output channel of a slot. The factory asserts on its input and result and
 * numbers the channels from 1. BuildParameters creates the parameter set, keeps the name, label,
 * meter and clip-flag parameters, links the flag to the meter, and attaches everything. Unlike the
 * input drivers it has no ownership enforcer, so the parameter builder gets no ownership domain
 * and the base handles disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AnalogueOutputChannelDriver : AudioOutputChannel, ISnapshottable<AnalogueOutputParameterId>
    {
        /// <summary>
        /// The field is static, so every output channel shares one trace name.
        /// </summary>
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueOutputChannelDriver");

        private IBuildsPriroraConMonDeviceParameters _paramsBuilder;
        private EnumeratedParametersCollection<AnalogueOutputParameterId> _snapshotParams;
        private StringDeviceParameter _nameParameter;
        private StringDeviceParameter _labelParameter;

        public static AnalogueOutputChannelDriver[] AddAndAddress(Slot slot, ushort count)
        {
            // Asserts that the slot is present, that the array length equals count, and that no
            // entry is null.
            PriroraAssert.Assert(slot != null, "slot != null");
            // Sub-indices always start at 1 here, so count 8 gives channels 1 to 8. There is no
            // firstIndex parameter.
            var returnValue = Enumerable.Range(1, count).Select(subIndex => new AnalogueOutputChannelDriver(slot, subIndex)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
            return returnValue;
        }

        private AnalogueOutputChannelDriver(Slot slot, int subIndex)
            : base(new AudioChannelDomainsBuilder(slot, subIndex, 1, ioStyle: IoStyle.Output))
        {
        }

        protected override String ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.AnalogueOutput."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _paramsBuilder;
        }

        EnumeratedParametersCollection<AnalogueOutputParameterId> ISnapshottable<AnalogueOutputParameterId>.SnapshotParameters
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
        /// Builds the channel's parameters (<see cref="AnalogueOutputParameterId"/>).
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // Builds one parameter per AnalogueOutputParameterId and keeps the collection as the
            // snapshot set. The casts below throw InvalidCastException on a type mismatch.
            var parameters = _snapshotParams = ParameterRangeBuilder.Instance.BuildParameters<AnalogueOutputParameterId>(this);
            _nameParameter = (StringDeviceParameter)parameters[AnalogueOutputParameterId.Name];
            _labelParameter = (StringDeviceParameter)parameters[AnalogueOutputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[AnalogueOutputParameterId.Level];
            // The SignalClipFlag id fills the base overload flag, and there is no separate latch
            // field. The next line needs the meter slot assigned above it.
            SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[AnalogueOutputParameterId.SignalClipFlag];
            SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
            // Only the parameters and the channel Number are passed, without an ownership domain
            // id.
            _paramsBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueOutputParameterId>(parameters, Number);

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
    }
}
