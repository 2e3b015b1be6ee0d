/*
 * Drives one mono channel of an AES digital output pair, created like the input channels but with
 * IoStyle.Destination. CreateChannels makes count/2 pairs from a slot, and each pair shares one
 * domains provider. Each driver takes its Number from its net I/O index and first net component
 * index. BuildParameters must run before the name, label, snapshot parameters or ConMon builder
 * exist. Unlike the input driver, it sets up no ownership enforcer and gives the ConMon builder no
 * ownership domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.SB_16_12;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SB_16_12.Driver
{
    /// <summary>
    ///     Controls a digital output channel on the device.
    /// </summary>
    internal sealed class DigitalOutputChannelDriver : AudioOutputChannel,
                                                       ISnapshottable<DigitalOutputParameterId>
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
            "SB_16_12.Driver.DigitalOutputChannelDriver");

        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;
        private PRIRORA.IODevice.Control.EnumeratedParametersCollection<DigitalOutputParameterId> parameters;
        private readonly ushort number;
        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        private DigitalOutputChannelDriver(IProvidesChannelDomains domainsProvider) : base(domainsProvider)
        {
            // Computed once at construction; First throws if NetComponents is empty.
            number = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
        }

        // This property overrides the base implementation to provide prefix
        // for the parameters of this channel group.
        protected override string ParameterNamePrefix
        {
            get { return "SB_16_12.DigitalOutput."; }
        }
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonDeviceParametersBuilder;
        }

        PRIRORA.IODevice.Control.EnumeratedParametersCollection<DigitalOutputParameterId> ISnapshottable<DigitalOutputParameterId>.SnapshotParameters
        {
            get { return parameters; }
        }

        public static DigitalOutputChannelDriver[] CreateChannels(
            Slot slot, ushort startChannelNumber, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Pair indices run from startChannelNumber for count/2 pairs. Start 2 with count 6
            // gives pairs 2, 3 and 4, and, with two numbers per pair, six drivers, which matches
            // the assertion. No odd count can match it.
            var channelsCreated =
                Enumerable
                    .Range(startChannelNumber, count/2)
                    .SelectMany(number => CreateChannelPair(slot, number))
                    .ToArray();
            PriroraAssert.Assert(channelsCreated.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(channelsCreated, d => d != null), "returnValue.All(!null)");
            return channelsCreated;
        }

        private static IEnumerable<DigitalOutputChannelDriver> CreateChannelPair(Slot slot, int pairIndex)
        {
            // Both channels of the pair ask this one provider for the domains of their own
            // position.
            var provider = new AesAudioChannelDomainsProvider(slot, (uint) pairIndex, IoStyle.Destination, 1u);
            return AesAudioHelpers.NumbersInPair.Select(
                channelInPair => new DigitalOutputChannelDriver(provider.GetDomainsProvider(channelInPair)));
        }

        /// <summary>Builds the channel's parameters (<see cref="DigitalOutputParameterId"/>).</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            parameters = ParameterRangeBuilder.Instance.BuildParameters<DigitalOutputParameterId>(this);
            // The cast throws InvalidCastException if the entry is not a StringDeviceParameter;
            // the same holds for Label below.
            nameParameter = (StringDeviceParameter)parameters[DigitalOutputParameterId.Name];
            labelParameter = (StringDeviceParameter)parameters[DigitalOutputParameterId.Label];
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DigitalOutputParameterId>(parameters, Number);

            var attached = parameters.Values.ToList();
            // The propagation policy is configured before attaching, and RefreshName runs only
            // once the name parameter is cached and attached.
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            RefreshName();
            // localOwnershipParameter is not used by this class itself and is only passed on to
            // the base.
            base.BuildParameters(localOwnershipParameter);
        }

        public override ushort Number
        {
            get { return number; }
        }

        public override StringDeviceParameter NameParameter
        {
            get { return nameParameter; }
        }

        public override StringDeviceParameter LabelParameter
        {
            get { return labelParameter; }
        }

        public override SeverityTraceSource Trace
        {
            get { return TraceSource; }
        }

        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            // Explicit implementation of the non-generic snapshot interface; the result of the
            // ApplySnapshot call resolved on this instance is returned unchanged.
            return this.ApplySnapshot(snapshot);
        }

        Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            return this.TakeSnapshot();
        }
    }
}
