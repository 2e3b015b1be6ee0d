using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Annotations;

namespace SB_32_24.Driver
{
    /// <summary> A pre-amp analogue input (usually from the microphone socket)</summary>
    internal sealed class AnalogueInputChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable
    {
        /// <summary> Returned by <see cref="GetPriroraConMonDeviceParametersBuilder"/> </summary>
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        /// <summary> Parameters that are snapshotted and recalled </summary>
        private EnumeratedParametersCollection<AnalogueInputParameterId> controlParameters;

        private SwitchDeviceParameter disableParameter;
        private AnalogueInputModeDeviceParameter inputModeParameter;
        private SignalOverloadFlagDeviceParameter signalOverloadFlagParameter;
        private LatchingFlagDeviceParameter latchingFlagParameter;
        private ResetGainCompensationDeviceParameter resetMicGainParameter;
        private ResetGainCompensationDeviceParameter resetLineGainParameter;
        private GainAdjustmentHandler micGainAdjustmentHandler;
        private MicModeAutoReadOnlyHandler micModeAutoReadOnlyHandler;
        private GainAdjustmentHandler lineGainAdjustmentHandler;
        private LocalOwnershipEnforcer localOwnershipEnforcer;
        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        /// <summary>Bool control parameter to turn off the signal</summary>
        public BoolDeviceParameter<bool> DisableParameter
        {
            get { return disableParameter; }
        }

        /// <summary>Enum parameter to control input mode (Mic/Line)</summary>
        public PRIRORA.DraneNo.IODevice.Control.EnumDeviceParameter<AnalogueInputMode> InputModeParameter
        {
            get { return inputModeParameter; }
        }

        /// <summary> Used by the device for generic debug/info/error logging </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SB_32_24.Driver.AnalogueInputChannelDriver");

        /// <summary> Create a set of AnalogueInputChannelDrivers that will collectively a SB_32_24's mic ins</summary>
        /// <remarks> As the driver is accessing a shared resource,
        /// these objects should be stored - they won't be garbage collected.</remarks>
        public static AnalogueInputChannelDriver[] Create(Slot slot, ushort count)
        {
            // Each driver is built with a channel number from 1 to count inclusive, so channel
            // numbers start at 1, not 0. A count of zero gives an empty array, and the checks
            // after it still pass.
            PriroraAssert.Assert(slot != null, "slot != null");
            // ToArray runs the query once, so every driver is built here and the array keeps them.
            // Enumerating the query again would build a second set of drivers.
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new AnalogueInputChannelDriver(slot, channelNumber)).ToArray();

            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, obj => obj != null), "One or more result entries are null.");
            return returnValue;
        }

        /// <summary> Constructor </summary>
        private AnalogueInputChannelDriver(Slot slot, int channelNumber) : base(new AudioChannelDomainsBuilder(slot, channelNumber, 
            1,IoStyle.Input))
        {
        }

        #region Serialization and Ownership

        /// <summary> Ownership context of the local ownership enforcer </summary>
        IOwnershipContext IOwnable.OwnershipContext
        {
            // This returns null while no local ownership enforcer has been assigned, so callers
            // must handle a null context.
            get { return localOwnershipEnforcer?.OwnershipContext; }
        }

		/// <summary>Provide a unique prefix for serialized parameter names</summary>
	    protected override string ParameterNamePrefix
		{
			// This prefix keeps these serialized parameter names apart from the output and
			// compensated-input drivers, which use different prefixes. Changing it would break
			// matching against names that were saved earlier.
			get {return "SB_32_24.AnalogueInput.";}
		}

		/// <summary>Provide serialization support </summary>
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return priroraConMonDeviceParametersBuilder;
		}

	    /// <summary>Take snapshot</summary>
	    public Dictionary<object, object> TakeSnapshot()
	    {
	        // The field is copied to a local so the null check and the use below read the same
	        // reference.
	        var controlFlagParameters = controlParameters;
	        // Null means there is nothing to snapshot yet, which is different from an empty
	        // snapshot.
	        if (controlFlagParameters == null) { return null; }

	        return controlFlagParameters.TakeSnapshotOfParameterStates();
	    }

	    /// <summary>Apply a snapshot</summary>
	    public bool ApplySnapshot(Snapshot snapshot)
	    {
	        var parametersToRecall = controlParameters;
	        // False tells the caller that nothing was recalled because there are no control
	        // parameters.
	        if (parametersToRecall == null) { return false; }

	        // Parameters are put in recall order before the snapshot is applied. Applying them in
	        // field order could let one parameter's recall be undone or refused because of
	        // another's state.
	        return parametersToRecall.OrderForSnapshotRecall().ApplySnapshot(snapshot);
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

#region reset gain
		/// <summary>reset gain to a value control parameter for the current input mode</summary>
		public ResetGainCompensationDeviceParameter ResetGainParameter
		{
			get
			{
				// The value is cast to the mode enum so that Mic picks the mic reset parameter.
				// Any other mode, including ones added later, falls through to the line reset
				// parameter.
				var returnValue = (AnalogueInputMode)inputModeParameter.Value == AnalogueInputMode.Mic 
				? resetMicGainParameter : resetLineGainParameter;
				// Both reset parameters must be set before this getter is read. A null here means
				// the one for the current mode was never assigned.
				PriroraAssert.Assert(returnValue != null);
				return returnValue;
			}
		}
#endregion

#region process gain

		/// <summary> Responsible for updating the <see cref="GainAdjustmentHandler"/>s in response to model changes </summary>
		public void ConfigureGainRangeModifiers(IntDeviceParameter maximumGain)
		{
			PriroraAssert.Assert(maximumGain != null);
			// Both the mic and line handlers get the same maximum gain, so their ranges stay in
			// step whichever mode is active. The first argument is passed as null in both calls.
			micGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null,maximumGain);
			lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null,maximumGain);
		}
#endregion

#region flags w listeners

		/// <summary>Provide the driver's flag parameters</summary>
		public IEnumerable<BoolDeviceParameter<bool>> FlagParameters
		{
			get
			{
				// A new array is built on each read, so callers cannot replace the flags held
				// here. The entries can still be null if the fields are unset.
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
		/// Builds the channel's parameters (<see cref="AnalogueInputParameterId"/>): its mic and line gains with
		/// their compensation points and the resets between them (paired as each reset's
		/// <see cref="GainCompensationResetterAttribute"/> names them), the mic-only switches that line mode
		/// makes read-only, and the channel's own ownership of the parameters subject to it.
		/// </summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
		{
			var built = ParameterRangeBuilder.Instance.BuildParameters<AnalogueInputParameterId>(this).ToDictionary(p => p.Key, p => p.Value);
			foreach (var resetter in AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, GainCompensationResetterAttribute>().Where(e => e.Value != null))
			{
				built[resetter.Key] = new DirectResetGainCompensationDeviceParameter(this.BuildDeviceParameterContext(resetter.Key.ToString()),
					(DecibelValueDeviceParameter)built[resetter.Value.CompensatedGainParameterId],
					(DecibelValueDeviceParameter)built[resetter.Value.CompensationPointParameterId], resetter.Value.DefaultNullOffset);
			}
			var parameters = controlParameters = new EnumeratedParametersCollection<AnalogueInputParameterId>(built);

			nameParameter = (StringDeviceParameter)parameters[AnalogueInputParameterId.Name];
			labelParameter = (StringDeviceParameter)parameters[AnalogueInputParameterId.Label];
			MeterSlotParameter = (MeterSlotDeviceParameter)parameters[AnalogueInputParameterId.Level];
			SignalOverloadFlagParameter = signalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[AnalogueInputParameterId.LevelClipFlag];
			signalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
			latchingFlagParameter = (LatchingFlagDeviceParameter)parameters[AnalogueInputParameterId.CompensatedSignalClipFlag];
			disableParameter = (SwitchDeviceParameter)parameters[AnalogueInputParameterId.Attention];
			inputModeParameter = (AnalogueInputModeDeviceParameter)parameters[AnalogueInputParameterId.Mode];
			MicGainParameter = (GainDeviceParameter)parameters[AnalogueInputParameterId.MicGain];
			LineGainParameter = (GainDeviceParameter)parameters[AnalogueInputParameterId.LineGain];
			PadParameter = (SwitchDeviceParameter)parameters[AnalogueInputParameterId.Pad];
			MicGainCompensationPointParameter = (CompensatedGainDeviceParameter)parameters[AnalogueInputParameterId.MicGainCompensationPoint];
			LineGainCompensationPointParameter = (CompensatedGainDeviceParameter)parameters[AnalogueInputParameterId.LineGainCompensationPoint];
			resetMicGainParameter = (ResetGainCompensationDeviceParameter)parameters[AnalogueInputParameterId.ResetMicGainCompensation];
			resetLineGainParameter = (ResetGainCompensationDeviceParameter)parameters[AnalogueInputParameterId.ResetLineGainCompensation];

			micGainAdjustmentHandler = new GainAdjustmentHandler(MicGainParameter);
			lineGainAdjustmentHandler = new GainAdjustmentHandler(LineGainParameter);
			micModeAutoReadOnlyHandler = new MicModeAutoReadOnlyHandler(inputModeParameter,
				AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, MicModeOnlyAttribute>()
					.Where(entry => entry.Value != null).Select(entry => parameters[entry.Key]).ToArray());
			localOwnershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<AnalogueInputParameterId>(
				(LocalOwnershipStateDeviceParameter)parameters[AnalogueInputParameterId.LocalOwnership], NetDomains, id => parameters[id]));
			priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueInputParameterId>(parameters, Number, OwnershipDomainId);

			var attached = parameters.Values.ToList();
			attached.ConfigureStatePropagationPolicy();
			AttachParameters(attached.ToArray());
			RefreshName();
			base.BuildParameters(localOwnershipParameter);
		}

#endregion

#region implicit stuff

		/// <summary> Provide the trace source that will be used by this driver instance </summary>
	    public override SeverityTraceSource Trace
		{
			 get { return traceSource; }
		}

#endregion

#region ownership

		/// <summary> Provide the ownership domain ID that should be used by a new <see cref="LocalOwnershipEnforcer"/>. </summary>
		public override DomainId? OwnershipDomainId
		{
			get { return DomainId.AnalogueInputChannel; }
		}
#endregion

#region dispose
		/// <summary> Free managed and unmanaged resources. </summary>
		/// <param name="disposing">True if managed resources should be explicitly disposed; false if only unmanaged resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
            try
            {
                if (disposing)
                {
                    // The handler is disposed before the enforcer, and both are disposed only when
                    // disposing is true. Both fields must be set by this point, or this throws.
                    micModeAutoReadOnlyHandler.Dispose();
                    localOwnershipEnforcer.Dispose();
                }
            }
            finally
            {
                // This is in finally so the base class still releases its resources when disposing
                // a field throws.
                base.Dispose(disposing);
            }
            
        }

#endregion

    #endregion

    }
}
