using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    /// <summary> A microphone or linelevel analogue input</summary>
    internal sealed class CompensatedInputChannelDriver : AudioInputChannel, ITransmittedChannel
    {
        /// <summary> Returned by <see cref="GetPriroraConMonDeviceParametersBuilder"/> </summary>
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        private SwitchDeviceParameter disableParameter;
        private SignalOverloadFlagDeviceParameter signalOverloadFlagParameter;
        private LatchingFlagDeviceParameter latchingFlagParameter;
        private GainAdjustmentHandler micGainAdjustmentHandler;
        private GainAdjustmentHandler lineGainAdjustmentHandler;
        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        /// <summary>Bool control parameter to turn off the signal</summary>
        public BoolDeviceParameter<bool> DisableParameter
        {
            get { return disableParameter; }
        }

        /// <summary> Used by the device for generic debug/info/error logging </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SB_32_24.Driver.CompensatedInputChannelDriver");

        /// <summary> Create a set of CompensatedInputChannelDrivers that will collectively a SB_32_24's variablegain ins</summary>
        /// <remarks> As the driver is accessing a shared resource,
        /// these objects should be stored - they won't be garbage collected.</remarks>
        public static CompensatedInputChannelDriver[] Create(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
        
            // Channel numbers are 1-based. These drivers use the compensated domains builder
            // rather than the plain one that the analogue drivers use.
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new CompensatedInputChannelDriver(slot, channelNumber)).ToArray();

            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            // This checks every entry in the array, and does more than the length check just above
            // it.
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, obj => obj != null), "One or more result entries are null.");
            return returnValue;
        }
        
        /// <summary> Constructor </summary>
        private CompensatedInputChannelDriver(Slot slot, int channelNumber) : base(new CompensatedAudioChannelDomainsBuilder(slot, channelNumber,1,IoStyle.Input))
        {
        }

        #region Serialization and Ownership

		/// <summary>Provide a unique prefix for serialized parameter names</summary>
	    protected override string ParameterNamePrefix
		{
			// This prefix is distinct from the plain analogue input prefix, so parameters saved by
			// one driver type are never matched to the other.
			get {return "SB_32_24.CompensatedAnalogueInput.";}
		}

		/// <summary>Provide serialization support </summary>
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return priroraConMonDeviceParametersBuilder;
		}

        #endregion

#region Parameters

        /// <summary> User-meaningful string </summary>
        public override StringDeviceParameter NameParameter
        {
            get { return nameParameter; }
        }

        /// <summary> Optional short label </summary>
        public override StringDeviceParameter LabelParameter
        {
            get { return labelParameter; }
        }

        /// <summary>Analogue gain parameters (in mic mode)</summary>
        internal GainDeviceParameter MicGainParameter { get; private set; }

        /// <summary>compensation point parameter when gain is in the semi-hidden range</summary>
        private CompensatedGainDeviceParameter MicGainCompensationPointParameter { get; set; }

        /// <summary>Pad setting</summary>
        private SwitchDeviceParameter PadParameter { get; set; }

        /// <summary>Analogue gain parameters (in line mode)</summary>
        internal GainDeviceParameter LineGainParameter { get; private set; }

        /// <summary>compensation point parameter when gain is in the semi-hidden range</summary>
        private CompensatedGainDeviceParameter LineGainCompensationPointParameter { get; set; }

#region process gain
		/// <summary> Responsible for updating the <see cref="GainAdjustmentHandler"/>s in response to model changes </summary>
		public void ConfigureGainRangeModifiers(IntDeviceParameter maximumGain)
		{
			PriroraAssert.Assert(maximumGain != null);
			// The same maximum gain bounds both the mic and line handlers. Both handlers must
			// already be set, or this throws.
			micGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null,maximumGain);
			lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null,maximumGain);
		}
#endregion

#region ownership

		/// <summary> Provide the ownership domain ID that should be used by a new <see cref="LocalOwnershipEnforcer"/>. </summary>
		public override DomainId? OwnershipDomainId
		{
			// Ownership of these channels falls in the audio domain, the same as the other
			// analogue drivers.
			get { return DomainId.AnalogueInputChannel; }
		}
#endregion

#region flags w listeners

		/// <summary>Provide the driver's flag parameters</summary>
		public IEnumerable<BoolDeviceParameter<bool>> FlagParameters
		{
			get
			{
				// A fresh array is built on each read. The entries are whatever the two flag
				// fields hold at that moment and may be null.
				return new BoolDeviceParameter<bool>[]
				{
				    signalOverloadFlagParameter,
				    latchingFlagParameter
				};
				
			}
		}

#endregion

#region build

		/// <summary>
		/// Builds the channel's parameters (<see cref="CompensatedAnalogueInputParameterId"/>): the gains,
		/// compensation points and switches that the box reports, which the channel shows.
		/// </summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
		{
			var parameters = ParameterRangeBuilder.Instance.BuildParameters<CompensatedAnalogueInputParameterId>(this);
			nameParameter = (StringDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Name];
			labelParameter = (StringDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Label];
			MeterSlotParameter = (MeterSlotDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Level];
			SignalOverloadFlagParameter = signalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[CompensatedAnalogueInputParameterId.LevelClipFlag];
			signalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
			latchingFlagParameter = (LatchingFlagDeviceParameter)parameters[CompensatedAnalogueInputParameterId.CompensatedSignalClipFlag];
			disableParameter = (SwitchDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Attention];
			MicGainParameter = (GainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.MicGain];
			LineGainParameter = (GainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.LineGain];
			PadParameter = (SwitchDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Pad];
			MicGainCompensationPointParameter = (CompensatedGainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.MicGainCompensationPoint];
			LineGainCompensationPointParameter = (CompensatedGainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.LineGainCompensationPoint];
			micGainAdjustmentHandler = new GainAdjustmentHandler(MicGainParameter);
			lineGainAdjustmentHandler = new GainAdjustmentHandler(LineGainParameter);
			priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<CompensatedAnalogueInputParameterId>(parameters, Number, OwnershipDomainId);

			var attached = parameters.Values.ToList();
			attached.ConfigureStatePropagationPolicy();
			AttachParameters(attached.ToArray());
			RefreshName();
			base.BuildParameters(localOwnershipParameter);
		}

#endregion

#region implicit stuff

        /// <summary> Used by the device for generic debug/info/error logging </summary>
        public override SeverityTraceSource Trace
		{
			 get { return traceSource; }
		}

#endregion

    #endregion

    }
}
