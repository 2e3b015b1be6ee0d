/*
 * Driver for compensated analogue input channels. A static builder creates a run of consecutive
 * channels through a factory object that carries the slot and a shared compensated channel offset
 * taken from the transmit channel range. As an IMicGainOwner each channel hands its pad handler
 * and level parameter to gain conditioning, and it exposes its overload and clipping flags as a
 * pair of switches for a device-wide clipping control.
 */
namespace DanteStageBox.Driver
{
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.WelveZo;
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.UtilsLib;

    internal sealed class PartitionSettingsPluginEventArgs : InputChannelDriverBase, IMicGainOwner
    {
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        private SwitchDeviceParameter muteParameter;

        private SignalOverloadFlagDeviceParameter signalOverloadFlag;

        private LatchingFlagDeviceParameter clippingFlag;

        private GainAdjustmentHandler padChangedParameter;

        private GainAdjustmentHandler clippingControl;

        private GainDeviceParameter levelParameter;

        private uint compOffset;

        private StringDeviceParameter nameParameter;

        private StringDeviceParameter labelParameter;

        /// <summary>
        /// Private, so channels come only from the static builder.
        /// </summary>
        private PartitionSettingsPluginEventArgs(Slot slot, int channelId)
            : base(slot, channelId, true)
        { }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.CompensatedInputChannelDriver");

        /// <summary>
        /// Channel numbers start at compChannelId, so compChannelId 9 and count 8 give channels 9
        /// to 16, each given the same offset; count 0 gives an empty array.
        /// </summary>
        public static PartitionSettingsPluginEventArgs[] UnregisterBitmapAndDeleteImage(Slot slot, ushort compChannelId, ushort count, DanteChannelRanges channelRangesForAllChannels)
        {
            var channelFactory = new ChannelFactory();
            channelFactory.slot = slot;

            PriroraAssert.Assert(channelFactory.slot != null, "slot != null");
            PriroraAssert.Assert(channelRangesForAllChannels != null, "danteChannelRange != null");

            // Read before Select runs, so every channel created gets the starting offset of the
            // transmit channel range for all channels.
            channelFactory.compensatedChannelsOffset = channelRangesForAllChannels.TxChannels.StartingOffset;

            PartitionSettingsPluginEventArgs[] returnValue = Enumerable.Range(compChannelId, count).Select(channelFactory.Create).ToArray();

            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "One or more result entries are null.");

            return returnValue;
        }

        protected override string ParameterNamePrefix => "DanteStageBox.CompensatedAnalogueInput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => this.priroraConMonDeviceParametersBuilder;

        private sealed class ChannelFactory
        {
            public Slot slot;

            public uint compensatedChannelsOffset;

            /// <summary>
            /// The object initializer sets the offset right after construction, before the driver
            /// is returned.
            /// </summary>
            internal PartitionSettingsPluginEventArgs Create(int channelId) => new PartitionSettingsPluginEventArgs(this.slot, channelId) { CompensatedChannelsOffset = this.compensatedChannelsOffset };
        }

        #region IMicGainOwner implementation.

        /// <summary>
        /// Yields only the pad handler, so gain conditioning configures that one handler per
        /// channel.
        /// </summary>
        IEnumerable<GainAdjustmentHandler> IMicGainOwner.ReduceDockingPaneAndDeleteImage
        {
            get
            {
                yield return this.padChangedParameter;
            }
        }

        /// <summary>
        /// Empty body: the auto pad switch passed in by gain conditioning is not stored.
        /// </summary>
        void IMicGainOwner.ChangeTreeNodeAndDeleteImage(SwitchDeviceParameter padChanged)
        {
        }

        GainDeviceParameter IMicGainOwner.NavigateAssistantAndDeleteImage => this.levelParameter;

        public uint CompensatedChannelsOffset
        {
            get => this.compOffset;
            set => this.compOffset = value;
        }
        #endregion
        
        #region Channel parameters.
        public override StringDeviceParameter NameParameter => this.nameParameter;

        public override StringDeviceParameter LabelParameter => this.labelParameter;

        /// <summary>
        /// Builds a new two-element array on each read, overload flag first, then clipping flag.
        /// </summary>
        public IEnumerable<BoolDeviceParameter<bool>> EditVectorAndDeleteImage => new BoolDeviceParameter<bool>[] { this.signalOverloadFlag, this.clippingFlag };

        public override SeverityTraceSource Trace => traceSource;
        #endregion
    }
}
