/*
 * Defines a sealed input-channel driver over a compensated audio channel domain, created in
 * batches by a static factory that numbers channels from a given index. Its fields hold references
 * to gain, pad, phantom-power, overload and name parameters, exposed through alias properties.
 * ConfigureGainRangeModifiers passes a shared gain-range modifier to the mic and line gain
 * adjustment handlers, so both handlers must be set before it is called. OverloadParameters hands
 * out the two overload flags together.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;


namespace SB_32_24.Driver
{
    /// <summary>Driver support for a single analogue input channel, with compensation parameters.</summary>
    internal sealed class CompensatedInputChannelDriver : AudioInputChannel, ITransmittedChannel
    {
        /// <summary>
        /// Named after the type's full name and shared by every instance; returned by Trace.
        /// </summary>
        static readonly SeverityTraceSource trace = new SeverityTraceSource(typeof(CompensatedInputChannelDriver).FullName);

        /// <summary>
        /// Returned as is by GetPriroraConMonDeviceParametersBuilder, so callers get null until it
        /// is assigned.
        /// </summary>
        IBuildsPriroraConMonDeviceParameters parametersBuilder;
        SwitchDeviceParameter phantomPowerParameter;
        SignalOverloadFlagDeviceParameter signalOverloadParameter;
        LatchingFlagDeviceParameter latchingOverloadParameter;
        GainAdjustmentHandler micGainAdjustmentHandler;
        GainAdjustmentHandler lineGainAdjustmentHandler;
        StringDeviceParameter nameParameter;
        StringDeviceParameter labelParameter;
        GainDeviceParameter micGainParameter;
        CompensatedGainDeviceParameter micGainCompensationPointParameter;
        SwitchDeviceParameter padParameter;
        GainDeviceParameter lineGainParameter;
        CompensatedGainDeviceParameter lineGainCompensationPointParameter;

        /// <summary>
        /// Private, so instances come only from CreateInstances; each channel's domain is built
        /// with a channel count of 1 and IoStyle.Store1.
        /// </summary>
        CompensatedInputChannelDriver(Slot slot, int number)
            : base(new CompensatedAudioChannelDomainsBuilder(slot, number, 1, IoStyle.Store1))
        {
        }

        #region PLUGIN SUPPORT

        /// <summary>Returns an array of new instances of this type.</summary>
        public static CompensatedInputChannelDriver[] CreateInstances(Slot slot, ushort index, ushort count)
        {
            // Unlike the analogue drivers' Create, numbering starts at index rather than 1: index
            // 5 and count 3 give channels 5, 6 and 7. With ushort inputs the range's last number
            // is at most 131069, so Enumerable.Range cannot overflow; a count of 0 yields an empty
            // array that still passes both asserts.
            PriroraAssert.Assert(slot != null, "slot != null");
            // create and return new driver instances
            CompensatedInputChannelDriver[] r = Enumerable.Range(index, count) // counting from `index`
                .Select((number) => new CompensatedInputChannelDriver(slot, number))
                .ToArray();
            PriroraAssert.Assert(r.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(r, _ => _ != null), "One or more result entries are null.");
            return r;
        }

        #endregion

        #region CONTROL PARAMETER ALIASES

        /// <summary>Gets the switch for the 48V phantom power.</summary>
        public BoolDeviceParameter<bool> PhantomPowerParameter { get { return phantomPowerParameter; } }

        /// <summary>
        /// Keeps serialized names of this driver apart from those under the
        /// "SB_32_24.AnalogueInput." prefix.
        /// </summary>
        protected override string ParameterNamePrefix { get { return "SB_32_24.CompensatedAnalogueInput."; } }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() { return parametersBuilder; }

        public override StringDeviceParameter NameParameter { get { return nameParameter; } }
        public override StringDeviceParameter LabelParameter { get { return labelParameter; } }

        /// <summary>The parameter for the mic-side gain in dB.</summary>
        internal GainDeviceParameter MicGainParameter { get { return micGainParameter; } private set { micGainParameter = value; } }

        /// <summary>The parameter for the mic/line mode compensation offset in dB.</summary>
        private CompensatedGainDeviceParameter MicGainCompensationPointParameter { get { return micGainCompensationPointParameter; } set { micGainCompensationPointParameter = value; } }

        /// <summary>Enables mic-side pad gain.</summary>
        private SwitchDeviceParameter PadParameter { get { return padParameter; } set { padParameter = value; } }

        /// <summary>The parameter for the line-side gain in dB.</summary>
        internal GainDeviceParameter LineGainParameter { get { return lineGainParameter; } private set { lineGainParameter = value; } }

        /// <summary>The parameter for the mic/line mode compensation offset in dB.</summary>
        private CompensatedGainDeviceParameter LineGainCompensationPointParameter { get { return lineGainCompensationPointParameter; } set { lineGainCompensationPointParameter = value; } }


        /// <summary>
        /// Both handlers receive the same modifier with a null first argument; a null handler field
        /// here would throw NullReferenceException.
        /// </summary>
        public void ConfigureGainRangeModifiers(IntDeviceParameter modifier)
        {
            PriroraAssert.Assert(modifier != null);
            micGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, modifier);
            lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, modifier);
        }

        #endregion

        /// <summary>
        /// Uses DomainId.AesAudio, whereas AnalogueInputChannelDriver uses
        /// DomainId.AnalogueInputChannel.
        /// </summary>
        public override DomainId? OwnershipDomainId { get { return DomainId.AesAudio; } }
        /// <summary>
        /// Builds a new two-element array on each call, signal overload first and latching overload
        /// second; an entry is null while its field is unassigned.
        /// </summary>
        public IEnumerable<BoolDeviceParameter<bool>> OverloadParameters { get { return new BoolDeviceParameter<bool>[] { signalOverloadParameter, latchingOverloadParameter }; } }

        public override SeverityTraceSource Trace { get { return trace; } }
    }
}
