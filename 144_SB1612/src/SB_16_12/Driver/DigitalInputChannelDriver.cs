/*
 * Drives one mono channel of an AES digital input pair. CreateChannels builds the drivers pair by
 * pair from a slot, and the two channels of a pair share one domains provider. BuildParameters
 * must run before the name, label, snapshot parameters, ownership context or ConMon builder exist.
 * It creates the parameters, an ownership enforcer driven by the channel's own LocalOwnership
 * parameter, and a ConMon builder tagged with the DigitalInputChannel domain. The snapshot
 * interfaces are implemented explicitly and forward to ApplySnapshot and TakeSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.SB_16_12;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SB_16_12.Driver
{
    /// <summary>
    ///     Controls a digital input channel on the device.
    /// </summary>
    internal sealed class DigitalInputChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable,
                                                      ISnapshottable<DigitalInputParameterId>
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
            "SB_16_12.Driver.DigitalInputChannelDriver");

        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;
        private LocalOwnershipEnforcer ownershipEnforcer;
        private PRIRORA.IODevice.Control.EnumeratedParametersCollection<DigitalInputParameterId> parameters;
        private readonly ushort number;
        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        private DigitalInputChannelDriver(IProvidesChannelDomains domainsProvider) : base(domainsProvider)
        {
            // Computed once from the net I/O index and the first net component's index; First
            // throws if NetComponents is empty.
            number = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
        }

        // Provides a means to get the ownership context of the channel.
        IOwnershipContext IOwnable.OwnershipContext
        {
            // The null-conditional gives a null context until BuildParameters has created the
            // enforcer.
            get { return ownershipEnforcer?.OwnershipContext; }
        }

        // This property overrides the base implementation to provide prefix
        // for the parameters of this channel group.
        protected override string ParameterNamePrefix
        {
            get { return "SB_16_12.DigitalInput."; }
        }
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonDeviceParametersBuilder;
        }

        PRIRORA.IODevice.Control.EnumeratedParametersCollection<DigitalInputParameterId> ISnapshottable<DigitalInputParameterId>.SnapshotParameters
        {
            get { return parameters; }
        }

        public static DigitalInputChannelDriver[] CreateChannels(Slot slot, 
            ushort startChannelNumber, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // startChannelNumber is used as the first pair index, and count/2 pairs are made.
            // Start 0 with count 4 gives pairs 0 and 1, and, with two numbers per pair, four
            // drivers. An odd count such as 5 still gives two pairs, so the length assertion below
            // cannot hold.
            var channelsCreated =
                Enumerable
                    .Range(startChannelNumber, count/2)
                    .SelectMany(number => CreateChannelPair(slot, number))
                    .ToArray();
            PriroraAssert.Assert(channelsCreated.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(channelsCreated, d => d != null), "returnValue.All(!null)");
            return channelsCreated;
        }

        private static IEnumerable<DigitalInputChannelDriver> CreateChannelPair(Slot slot, int pairIndex)
        {
            // IoStyle.Source marks these as source channels; both channels of the pair ask this
            // one provider for the domains of their own position.
            var provider = new AesAudioChannelDomainsProvider(slot, (uint) pairIndex, IoStyle.Source, 1u);
            return AesAudioHelpers.NumbersInPair.Select(
                channelInPair => new DigitalInputChannelDriver(provider.GetDomainsProvider(channelInPair)));
        }

        /// <summary>Builds the channel's parameters (<see cref="DigitalInputParameterId"/>) and its ownership of those subject to it.</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            parameters = ParameterRangeBuilder.Instance.BuildParameters<DigitalInputParameterId>(this);
            // These casts throw InvalidCastException if the Name or Label entry is not a
            // StringDeviceParameter.
            nameParameter = (StringDeviceParameter)parameters[DigitalInputParameterId.Name];
            labelParameter = (StringDeviceParameter)parameters[DigitalInputParameterId.Label];
            // Ownership uses the channel's own LocalOwnership parameter; the parameter passed to
            // this method is only forwarded to the base call.
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DigitalInputParameterId>(
                (LocalOwnershipStateDeviceParameter)parameters[DigitalInputParameterId.LocalOwnership], NetDomains, id => parameters[id]));
            // Number is already set by the constructor here, and OwnershipDomainId is a constant.
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DigitalInputParameterId>(parameters, Number, OwnershipDomainId);

            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            // RefreshName runs only after the name parameter is cached and attached, and before
            // the base call.
            RefreshName();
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

        public sealed override DomainId? OwnershipDomainId
        {
            get { return DomainId.DigitalInputChannel; }
        }

        /// <summary>
        /// The non-generic snapshot interface is implemented explicitly; the result of the
        /// ApplySnapshot call resolved on this instance is returned unchanged.
        /// </summary>
        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            return this.ApplySnapshot(snapshot);
        }

        Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            return this.TakeSnapshot();
        }
    }
}
