/*
 * Builds per-channel drivers for a mixed-format stage box: three kinds of analogue input (plain,
 * with line gain, with mic gain), analogue outputs and digital inputs. Each class has a private
 * constructor and a static CreateArray factory that makes one driver per channel on a given Slot.
 * Each driver hands the base class a channel-domains provider and reports a parameter-name prefix,
 * a trace source, name and label parameters, and a ConMon parameter builder. Snapshots flow
 * through each class's EnumeratedParametersCollection: TakeSnapshot reads the parameter states,
 * and ApplySnapshot first reorders the collection for recall and then applies. The input drivers
 * also expose ownership through a LocalOwnershipEnforcer, which is disposed before base disposal
 * runs; digital inputs are created two mono drivers per AES channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// Analogue input with no gain control; besides name and label it exposes a signal-overload
    /// flag and a latching copy of that flag.
    /// </summary>
    internal sealed class AnalogueInputChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable
    {
        /// <summary>
        /// Static, so every instance of this class writes to one trace source named after the
        /// class.
        /// </summary>
        private static readonly SeverityTraceSource _trace =
            new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputChannelDriver");

        /// <summary>
        /// Keyed by AnalogueInputParameterId; TakeSnapshot and ApplySnapshot both go through this
        /// collection.
        /// </summary>
        private EnumeratedParametersCollection<AnalogueInputParameterId> _analogueInputParameters;

        private IBuildsPriroraConMonDeviceParameters _deviceParametersBuilder;
        private LocalOwnershipEnforcer _ownershipContainer;

        private StringDeviceParameter _name, _label;
        private SignalOverloadFlagDeviceParameter _parameterSignalOverload;
        private LatchingFlagDeviceParameter _parameterSignalOverloadLatch;

        /// <summary>
        /// Private, so instances come only from CreateArray. The domains builder gets the slot, the
        /// channel index, a count of 1 and IoStyle.Input.
        /// </summary>
        private AnalogueInputChannelDriver(Slot netIO, int ioChannelIndex)
            : base(new AudioChannelDomainsBuilder(netIO, ioChannelIndex, 1, IoStyle.Input))
        {
        }

        public static AnalogueInputChannelDriver[] CreateArray(Slot netIO, ushort channels,
            ushort channelNumberOffset = 1)
        {
            // Range(offset, channels) yields channels consecutive indices starting at the offset,
            // e.g. channels 4 with the default offset 1 gives 1, 2, 3, 4, and offset 9 gives 9 to
            // 12. A channel count of 0 gives an empty array.
            return Enumerable.Range(channelNumberOffset, channels)
                .Select(ioChannelIndex => new AnalogueInputChannelDriver(netIO, ioChannelIndex))
                .ToArray();
        }

        /// <summary>
        /// Explicit interface member, so the ownership context is reachable only through an
        /// IOwnable reference.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => _ownershipContainer.OwnershipContext;

        /// <summary>
        /// Ownership of analogue input channels is reported in DomainB.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.DomainB;

        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even if disposing the enforcer throws. The
            // enforcer is disposed only when disposing is true.
            try
            {
                if (disposing) _ownershipContainer.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Parameter names for this channel kind carry this prefix.
        /// </summary>
        protected override string ParameterNamePrefix => "MixedFormatStageBox.AnalogueInput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _deviceParametersBuilder;
        }

        public Dictionary<object, object> TakeSnapshot()
        {
            return _analogueInputParameters.TakeSnapshotOfParameterStates();
        }

        public bool ApplySnapshot(Snapshot snapshot)
        {
            // The collection is reordered for recall before the snapshot is applied, and the
            // result of the apply is returned as is.
            return _analogueInputParameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        public override StringDeviceParameter NameParameter => _name;
        public override StringDeviceParameter LabelParameter => _label;

        /// <summary>
        /// A new two-element array on each read: the overload flag first, then its latch.
        /// </summary>
        public IEnumerable<BoolDeviceParameter<bool>> SignalOverloadParameters =>
            new BoolDeviceParameter<bool>[] {_parameterSignalOverload, _parameterSignalOverloadLatch};

        public override SeverityTraceSource Trace => _trace;
    }

    /// <summary>
    /// Analogue input that adds a line-gain parameter, with range modifiers handled by a
    /// GainAdjustmentHandler.
    /// </summary>
    internal sealed class AnalogueInputWithLineGainChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable
    {
        private static readonly SeverityTraceSource _trace =
            new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithLineGainChannelDriver");

        private EnumeratedParametersCollection<AnalogueInputWithLineGainParameterId> _analogueWithLineGainParameters;

        private IBuildsPriroraConMonDeviceParameters _deviceParametersBuilder;
        private LocalOwnershipEnforcer _ownershipContainer;

        private StringDeviceParameter _name, _label;
        private SignalOverloadFlagDeviceParameter _parameterSignalOverload;
        private LatchingFlagDeviceParameter _parameterSignalOverloadLatch;
        /// <summary>
        /// Target of ConfigureGainRangeModifiers.
        /// </summary>
        private GainAdjustmentHandler _ownsDeviceGainParameter;

        private AnalogueInputWithLineGainChannelDriver(Slot netIO, int ioChannelIndex)
            : base(new AudioChannelDomainsBuilder(netIO, ioChannelIndex, 1, IoStyle.Input))
        {
        }

        public static AnalogueInputWithLineGainChannelDriver[] CreateArray(Slot netIO, ushort channels,
            ushort channelNumberOffset = 1)
        {
            return Enumerable.Range(channelNumberOffset, channels)
                .Select(ioChannelIndex => new AnalogueInputWithLineGainChannelDriver(netIO, ioChannelIndex))
                .ToArray();
        }

        IOwnershipContext IOwnable.OwnershipContext => _ownershipContainer.OwnershipContext;

        public override DomainId? OwnershipDomainId => DomainId.DomainB;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing) _ownershipContainer.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override string ParameterNamePrefix => "MixedFormatStageBox.AnalogueInputWithLine.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _deviceParametersBuilder;
        }

        public Dictionary<object, object> TakeSnapshot()
        {
            // The field is read once into a local, so the null test and the call see the same
            // reference. The method returns null when there is no collection.
            var analogueWithLineGainParameters = _analogueWithLineGainParameters;
            return analogueWithLineGainParameters?.TakeSnapshotOfParameterStates();
        }

        public bool ApplySnapshot(Snapshot snapshot)
        {
            var analogueWithLineGainParameters = _analogueWithLineGainParameters;
            // Short-circuits to false when there is no collection; otherwise it returns the apply
            // result.
            return analogueWithLineGainParameters != null &&
                   analogueWithLineGainParameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        public override StringDeviceParameter NameParameter => _name;
        public override StringDeviceParameter LabelParameter => _label;

        /// <summary>
        /// Can be set only from inside this class.
        /// </summary>
        internal GainDeviceParameter LineGainParameter { get; private set; }

        /// <summary>
        /// Passes null as the first argument and the given controller as the second to the
        /// handler's ConfigureDeviceGainRangeModifiers.
        /// </summary>
        public void ConfigureGainRangeModifiers(IntDeviceParameter valueController)
        {
            _ownsDeviceGainParameter.ConfigureDeviceGainRangeModifiers(null, valueController);
        }

        public IEnumerable<BoolDeviceParameter<bool>> SignalOverloadParameters =>
            new BoolDeviceParameter<bool>[] {_parameterSignalOverload, _parameterSignalOverloadLatch};

        public override SeverityTraceSource Trace => _trace;
    }

    /// <summary>
    /// Analogue input with mic gain. It adds an input-mode parameter, a pad switch, a gain handler
    /// and a subscription that is released on dispose.
    /// </summary>
    internal sealed class AnalogueInputWithMicChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable
    {
        private static readonly SeverityTraceSource _trace =
            new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithMicChannelDriver");

        private EnumeratedParametersCollection<AnalogueInputWithMicParameterId> _analogueWithMicParameters;

        private IBuildsPriroraConMonDeviceParameters _deviceParametersBuilder;
        private LocalOwnershipEnforcer _ownershipContainer;

        private StringDeviceParameter _name, _label;
        private AnalogueInputModeDeviceParameter _inputModeParameter;
        private SignalOverloadFlagDeviceParameter _parameterSignalOverload;
        private LatchingFlagDeviceParameter _parameterSignalOverloadLatch;
        private GainAdjustmentHandler _micGainParameter;
        /// <summary>
        /// Held so it can be disposed along with the channel.
        /// </summary>
        private IDisposable _micGainParameterChangedSubscription;

        private AnalogueInputWithMicChannelDriver(Slot netIO, int ioChannelIndex)
            : base(new AudioChannelDomainsBuilder(netIO, ioChannelIndex, 1, IoStyle.Input))
        {
        }

        public static AnalogueInputWithMicChannelDriver[] CreateArray(Slot netIO, ushort channels,
            ushort channelNumberOffset = 1)
        {
            return Enumerable.Range(channelNumberOffset, channels)
                .Select(ioChannelIndex => new AnalogueInputWithMicChannelDriver(netIO, ioChannelIndex))
                .ToArray();
        }

        IOwnershipContext IOwnable.OwnershipContext => _ownershipContainer.OwnershipContext;

        public override DomainId? OwnershipDomainId => DomainId.DomainB;

        protected override void Dispose(bool disposing)
        {
            try
            {
                // On the disposing path the subscription is released first, then the ownership
                // enforcer; the base still disposes in the finally block if either throws.
                if (disposing)
                {
                    _micGainParameterChangedSubscription.Dispose();
                    _ownershipContainer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override string ParameterNamePrefix => "MixedFormatStageBox.AnalogueInputWithMic.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _deviceParametersBuilder;
        }

        public Dictionary<object, object> TakeSnapshot()
        {
            // Same local-copy pattern as the line-gain driver: null when the collection is absent.
            var analogueWithMicParameters = this._analogueWithMicParameters;
            return analogueWithMicParameters?.TakeSnapshotOfParameterStates();
        }

        public bool ApplySnapshot(Snapshot snapshot)
        {
            var analogueWithMicParameters = this._analogueWithMicParameters;
            // False when the collection is absent, without calling OrderForSnapshotRecall.
            return analogueWithMicParameters != null &&
                   analogueWithMicParameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        public override StringDeviceParameter NameParameter => _name;
        public override StringDeviceParameter LabelParameter => _label;

        internal GainDeviceParameter MicGainParameter { get; private set; }

        /// <summary>
        /// Private get and set, so the pad switch is not visible outside this class.
        /// </summary>
        private SwitchDeviceParameter PadParameter { get; set; }

        /// <summary>
        /// Despite its name, the argument is forwarded as the second argument to the handler held
        /// in _micGainParameter, with null as the first.
        /// </summary>
        public void ConfigureGainRangeModifiers(IntDeviceParameter micGainParameter)
        {
            _micGainParameter.ConfigureDeviceGainRangeModifiers(null, micGainParameter);
        }

        public IEnumerable<BoolDeviceParameter<bool>> SignalOverloadParameters =>
            new BoolDeviceParameter<bool>[] {_parameterSignalOverload, _parameterSignalOverloadLatch};

        public override SeverityTraceSource Trace => _trace;
    }

    /// <summary>
    /// Analogue output driver. It has no ownership enforcer and no overload flags, and adds only
    /// snapshot support to the base output channel.
    /// </summary>
    internal sealed class AnalogueOutputChannelDriver : AudioOutputChannel, ISnapshottable
    {
        private static readonly SeverityTraceSource _trace =
            new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueOutputChannelDriver");

        private EnumeratedParametersCollection<AnalogueOutputParameterId> _analogueOutputParameters;

        private IBuildsPriroraConMonDeviceParameters _deviceParametersBuilder;

        private StringDeviceParameter _name, _label;

        private AnalogueOutputChannelDriver(Slot netIO, int ioChannelIndex)
            : base(new AudioChannelDomainsBuilder(netIO, ioChannelIndex, 1, IoStyle.Output))
        {
        }

        /// <summary>
        /// Unlike the input factories, there is no offset parameter, so numbering always starts at
        /// 1.
        /// </summary>
        public static AnalogueOutputChannelDriver[] CreateArray(Slot netIO, ushort channels)
        {
            PriroraAssert.Assert(netIO != null, "slot != null");

            // Each index becomes an output driver built with IoStyle.Output and a count of 1.
            var returnValue = Enumerable.Range(1, channels)
                .Select(channelIndex => new AnalogueOutputChannelDriver(netIO, channelIndex))
                .ToArray();

            // Range yields exactly channels elements, so these checks hold when construction
            // succeeds; the last one asserts that no element is null.
            PriroraAssert.Assert(returnValue.Length == channels, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
            return returnValue;
        }

        protected override string ParameterNamePrefix => "MixedFormatStageBox.AnalogueOutput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _deviceParametersBuilder;
        }

        public Dictionary<object, object> TakeSnapshot()
        {
            // Returns null when no parameter collection is present.
            var analogueOutputParameters = _analogueOutputParameters;
            return analogueOutputParameters?.TakeSnapshotOfParameterStates();
        }

        public bool ApplySnapshot(Snapshot snapshot)
        {
            var analogueOutputParameters = _analogueOutputParameters;
            // False when no parameter collection is present.
            return analogueOutputParameters != null &&
                   analogueOutputParameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        public override StringDeviceParameter NameParameter => _name;
        public override StringDeviceParameter LabelParameter => _label;

        public override SeverityTraceSource Trace => _trace;
    }

    /// <summary>
    /// Digital input driver. Each instance is one mono half of an AES channel, and its number comes
    /// from AesAudioHelpers rather than from a plain index.
    /// </summary>
    internal sealed class DigitalInputChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable
    {
        private static readonly SeverityTraceSource _trace =
            new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalInputChannelDriver");

        private EnumeratedParametersCollection<DigitalInputParameterId> _digitalInputParameters;

        private IBuildsPriroraConMonDeviceParameters _deviceParametersBuilder;
        private LocalOwnershipEnforcer _ownershipContainer;

        private StringDeviceParameter _name, _label;
        /// <summary>
        /// Readonly and computed once in the constructor, after the base has set up the domains.
        /// </summary>
        private readonly ushort _number;

        private DigitalInputChannelDriver(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            // Derived from the slot's index and the index of the first net component supplied by
            // the domains provider.
            _number = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
        }

        public static DigitalInputChannelDriver[] CreateArray(Slot netIO, ushort channels)
        {
            PriroraAssert.Assert(netIO != null);

            // channels / 2 is integer division, so channels 8 gives AES channel indices 1 to 4.
            // SelectMany flattens the drivers made for each AES channel into one array.
            var result = Enumerable.Range(1, channels / 2)
                .SelectMany(aesChannelIndex =>
                {
                    // One provider per AES channel, shared by the drivers created from it.
                    var aesAudioProvider = new AesAudioChannelDomainsProvider(netIO, (uint) aesChannelIndex,
                        IoStyle.Input, 1u);

                    // Each entry of NumbersInPair asks the shared AES provider for its own domains
                    // provider, which then becomes the constructor argument.
                    return AesAudioHelpers.NumbersInPair.Select(name => new DigitalInputChannelDriver(
                        aesAudioProvider.GetDomainsProvider(name)));
                })
                .ToArray();

            // The total must equal the requested channel count, so the entries per AES channel
            // times channels / 2 has to come back to channels.
            PriroraAssert.Assert(result.Length == channels, "result.Length == channelCount");
            return result;
        }

        IOwnershipContext IOwnable.OwnershipContext => _ownershipContainer.OwnershipContext;

        protected override string ParameterNamePrefix => "MixedFormatStageBox.DigitalInput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return _deviceParametersBuilder;
        }

        public Dictionary<object, object> TakeSnapshot()
        {
            var digitalInputParameters = _digitalInputParameters;
            return digitalInputParameters?.TakeSnapshotOfParameterStates();
        }

        public bool ApplySnapshot(Snapshot snapshot)
        {
            var digitalInputParameters = _digitalInputParameters;
            return digitalInputParameters != null &&
                   digitalInputParameters.OrderForSnapshotRecall().ApplySnapshot(snapshot);
        }

        /// <summary>
        /// Returns the AES-derived number computed in the constructor.
        /// </summary>
        public override ushort Number => _number;

        public override StringDeviceParameter NameParameter => _name;
        public override StringDeviceParameter LabelParameter => _label;

        public override SeverityTraceSource Trace => _trace;

        /// <summary>
        /// Digital inputs report ownership in DomainD, while the analogue inputs use DomainB.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.DomainD;
    }
}
