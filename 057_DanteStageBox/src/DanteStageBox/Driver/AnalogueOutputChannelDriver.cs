/*
 * Models the analogue output channels of a stage box slot as audio output channels, each exposing
 * name, label and mute parameters and taking part in snapshots keyed by AnalogueOutputParameterId.
 * The static builder makes one driver per channel through a small factory object that carries the
 * slot into each constructor call. Snapshot taking and applying are handed to the shared
 * snapshotting extensions, which work from the enumerated parameter collection this class returns.
 */
namespace DanteStageBox.Driver
{
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.WelveZo;
    using PRIRORA.DanteStageBox;
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.IODevice.Snapshotting;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.DraneNo.IODevice.Snapshotting;
    using PRIRORA.UtilsLib;

    using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

    internal sealed partial class AnalogueOutputChannelDriver : AudioOutputChannel, ISnapshottable<AnalogueOutputParameterId>, ISnapshottable
    {
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        private SwitchDeviceParameter muteParameter;

        private EnumeratedParametersCollection<AnalogueOutputParameterId> eParameters;

        private StringDeviceParameter nameParameter;

        private StringDeviceParameter labelParameter;

        /// <summary>
        /// Private, so channels are made only through the static builder; the domains builder is
        /// given this slot, the channel number, a width of 1 and the output style.
        /// </summary>
        private AnalogueOutputChannelDriver(Slot slot, int channelId)
            : base(new AudioChannelDomainsBuilder(slot, channelId, 1, IoStyle.Output))
        { }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.OutputChannelDriver");

        /// <summary>
        /// Returns count drivers numbered from 1, so count 4 gives channels 1, 2, 3 and 4, and
        /// count 0 gives an empty array; the asserts then check the length and that no entry is
        /// null.
        /// </summary>
        public static AnalogueOutputChannelDriver[] UnregisterBitmapAndDeleteImage(Slot slot, ushort count)
        {
            var channelFactory = new ChannelFactory();
            // The slot must be set before Select runs, because every Create call reads it.
            channelFactory.slot = slot;

            PriroraAssert.Assert(channelFactory.slot != null, "slot != null");

            AnalogueOutputChannelDriver[] returnValue = Enumerable.Range(1, count).Select(channelFactory.Create).ToArray();

            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");

            return returnValue;
        }

        protected override string ParameterNamePrefix => "DanteStageBox.AnalogueOutput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => this.priroraConMonDeviceParametersBuilder;
        /// <summary>
        /// The snapshot extensions read and write this channel's parameters through this
        /// collection.
        /// </summary>
        EnumeratedParametersCollection<AnalogueOutputParameterId> ISnapshottable<AnalogueOutputParameterId>.SnapshotParameters => this.eParameters;

        Dictionary<object, object> ISnapshottable.TakeSnapshot() => DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot<AnalogueOutputParameterId>(this);

        bool ISnapshottable.ApplySnapshot(Snapshot snapshot) => DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot<AnalogueOutputParameterId>(this, snapshot);

        private sealed class ChannelFactory
        {
            public Slot slot;

            internal AnalogueOutputChannelDriver Create(int channelId) => new AnalogueOutputChannelDriver(this.slot, channelId);
        }

        #region AudioOutputChannel implementation.
        public override StringDeviceParameter NameParameter => this.nameParameter;

        public override StringDeviceParameter LabelParameter => this.labelParameter;

        public BoolDeviceParameter<bool> JoinWindowAndDeleteImage => this.muteParameter;

        public override SeverityTraceSource Trace => traceSource;
        #endregion
    }
}
