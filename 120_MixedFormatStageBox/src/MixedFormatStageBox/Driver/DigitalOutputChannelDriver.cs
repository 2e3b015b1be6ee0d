/*
 * Drives one AES audio output channel of a slot. CreateChannels makes the drivers a pair at a
 * time, each from a per-channel domains provider, and each constructor fixes the channel number
 * from its network IO and component indexes. BuildParameters must then run: it creates the
 * parameter set behind the name, label, meter, clip-flag, ConMon-builder and snapshot members,
 * which all return null until then. Snapshots are taken and applied through that typed parameter
 * set.
 */
using System;
using System.Linq;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalOutputChannelDriver : AudioOutputChannel, ISnapshottable<DigitalOutputParameterId>, ISnapshottable
    {
        private IBuildsPriroraConMonDeviceParameters m_priroraConMonDeviceParametersBuilder;
        private EnumeratedParametersCollection<DigitalOutputParameterId> m_snapshotParameters;
        private readonly ushort m_number;
        private StringDeviceParameter m_nameParameter;
        private StringDeviceParameter m_labelParameter;

        private DigitalOutputChannelDriver(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            // Read after the base constructor has run with the domains provider; the result is
            // fixed for the driver's lifetime and returned as Number.
            UInt16 streamNumber = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
            m_number = streamNumber;
        }

        public static DigitalOutputChannelDriver[] CreateChannels(PRIRORA.IONet.Domains.Slot slot, UInt16 numOutputs)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Pairs are numbered from 1. For numOutputs 8 this makes pairs 1 to 4, and the
            // channels of each pair share one domains provider. The drivers are flattened in pair
            // order.
            var audioChannelDriversProvider = Enumerable.Range(1, numOutputs / 2)
                .SelectMany(pairNumber =>
                {
                    var domainsProvider = new AesAudioChannelDomainsProvider(slot, (UInt32)pairNumber, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Output, 1u);
                    return AesAudioHelpers.NumbersInPair.Select(channelInPair => new DigitalOutputChannelDriver(domainsProvider.GetDomainsProvider((Int32)channelInPair)));
                })
                .ToArray();
            // Holds only when the pairs yield numOutputs channels in all; for numOutputs 7 the
            // integer division makes only 3 pairs.
            PriroraAssert.Assert(audioChannelDriversProvider.Length == numOutputs);
            PriroraAssert.Assert(PriroraAssert.ForAll(audioChannelDriversProvider, _ => _ != null));
            return audioChannelDriversProvider;
        }

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.DigitalOutput."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return m_priroraConMonDeviceParametersBuilder;
        }

        EnumeratedParametersCollection<DigitalOutputParameterId> ISnapshottable<DigitalOutputParameterId>.SnapshotParameters
        {
            get
            {
                return m_snapshotParameters;
            }
        }

        System.Collections.Generic.Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            // The cast hands the extension the typed view, whose SnapshotParameters is the set
            // that BuildParameters stores.
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot((ISnapshottable<DigitalOutputParameterId>)this);
        }

        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot((ISnapshottable<DigitalOutputParameterId>)this, snapshot);
        }

        /// <summary>
        /// Builds the channel's parameters (<see cref="DigitalOutputParameterId"/>).
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // The same collection is the snapshot set and the source of every field set below;
            // each cast throws InvalidCastException if the built parameter has another type.
            var parameters = m_snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<DigitalOutputParameterId>(this);
            m_nameParameter = (StringDeviceParameter)parameters[DigitalOutputParameterId.Name];
            m_labelParameter = (StringDeviceParameter)parameters[DigitalOutputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[DigitalOutputParameterId.Level];
            SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[DigitalOutputParameterId.SignalClipFlag];
            // Runs after MeterSlotParameter is assigned, or the flag would receive null.
            SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
            m_priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DigitalOutputParameterId>(parameters, Number);

            // Every built parameter is attached, not just those kept in fields, after its state
            // propagation policy is configured.
            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            // Called once the name and label fields are set, and before the base builds its own
            // parameters with the ownership parameter.
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        public override UInt16 Number
        {
            get { return m_number; }
        }

        public override StringDeviceParameter NameParameter
        {
            get { return m_nameParameter; }
        }

        public override StringDeviceParameter LabelParameter
        {
            get { return m_labelParameter; }
        }

        /// <summary>
        /// One trace source per class, named by the full type name and shared by all its instances.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(DigitalOutputChannelDriver).FullName);

        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }
    }
}
