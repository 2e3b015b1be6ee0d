using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    /// <summary>Output (eg from the DAW to the hardware) </summary>
    internal sealed class AnalogueOutputChannelDriver : AudioOutputChannel, ISnapshottable
    {
        /// <summary> Returned by <see cref="GetPriroraConMonDeviceParametersBuilder"/> </summary>
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        /// <summary> Parameters that are snapshotted and recalled </summary>
        private EnumeratedParametersCollection<AnalogueOutputParameterId> controlParameters;

        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        /// <summary> Used by the device for generic debug/info/error logging </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SB_32_24.Driver.AnalogueOutputChannelDriver");

        /// <summary> Create a set of OutputChannelDrivers that will collectively a SB_32_24's outputs</summary>
        /// <remarks> As the driver is accessing a shared resource,
        /// these objects should be stored - they won't be garbage collected.</remarks>
        public static AnalogueOutputChannelDriver[] Create(Slot slot, ushort count)
        {
            // A null slot must be stopped here, before it reaches every driver's domain builder.
            PriroraAssert.Assert(slot != null, "slot != null");
           
            // Channel numbers run from 1 to count. ToArray keeps the drivers that are built here
            // rather than a query that would build new ones each time it is enumerated.
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new AnalogueOutputChannelDriver(slot, channelNumber)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, obj => obj != null), "returnValue.All(!null)");
            return returnValue;
        }

        /// <summary> Constructor </summary>
        private AnalogueOutputChannelDriver(Slot slot, int channelNumber) : base(new AudioChannelDomainsBuilder(slot, channelNumber, 
            1,IoStyle.Output))
        {
            
        }

        #region Serialization 

		/// <summary>Provide a unique prefix for serialized parameter names</summary>
		protected override string ParameterNamePrefix
		{
			get
			{
				// This prefix must stay different from the input drivers' prefixes so serialized
				// parameter names do not collide. Changing it would break matching against names
				// saved earlier.
				return "SB_32_24.AnalogueOutput.";
			}
		}

		/// <summary>Provide serialization support </summary>
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return priroraConMonDeviceParametersBuilder;
		}

	    /// <summary>Take snapshot</summary>
	    public Dictionary<object, object> TakeSnapshot()
	    {
	        var controlFlagParameters = controlParameters;
	        // Null means no control parameters are present, so there is no snapshot. It does not
	        // mean an empty snapshot.
	        if (controlFlagParameters == null) { return null; }

	        return controlFlagParameters.TakeSnapshotOfParameterStates();
	    }

	    /// <summary>Apply a snapshot</summary>
	    public bool ApplySnapshot(Snapshot snapshot)
	    {
	        var parametersToRecall = controlParameters;
	        if (parametersToRecall == null) { return false; }

	        // Recall goes through the collection's recall ordering, so parameters that depend on
	        // others are applied after them. False means nothing was applied.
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

 #endregion

        /// <summary>Builds the channel's parameters (<see cref="AnalogueOutputParameterId"/>).</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = controlParameters = ParameterRangeBuilder.Instance.BuildParameters<AnalogueOutputParameterId>(this);
            nameParameter = (StringDeviceParameter)parameters[AnalogueOutputParameterId.Name];
            labelParameter = (StringDeviceParameter)parameters[AnalogueOutputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[AnalogueOutputParameterId.Level];
            SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[AnalogueOutputParameterId.SignalClipFlag];
            SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueOutputParameterId>(parameters, Number);

            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        /// <summary> Used by the device for generic debug/info/error logging </summary>
        public override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }

    }
}
