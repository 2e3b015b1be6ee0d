using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.RenveliaWirelessStagebox.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
{
	/// <summary>
	/// Summary description for ULXD_AudioOutputChannelDriver.
	/// </summary>
	public class ULXD_AudioOutputChannelDriver :
		AudioOutputChannel
	{

		#region Private Fields 

		/// <summary>
		/// Trace source shared by every output channel of this type.
		/// </summary>
		private static readonly SeverityTraceSource Tracer =	new SeverityTraceSource(
			"RenveliaWirelessStagebox.Driver.ULXD_AudioOutputChannelDriver");

		private readonly IHostsSerialConnection serialHost;
		private StringDeviceParameter nameParam;
		private StringDeviceParameter labelParam;

		#endregion

		#region Private Constructor
	        
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		private ULXD_AudioOutputChannelDriver( Slot slot,
			int number,
			IHostsSerialConnection serialConnectionHost )
			:base( new AudioChannelDomainsBuilder( slot, number, 1, RoutingAssignerArgs.IoStyle.Digital))
		{
			this.serialHost = serialConnectionHost;
		} // Construct

		#endregion

		#region Static Factory

		/// <summary>
		/// Builds one (or more) Audio Output Channel Devices.  Useful for a range of virtual channels (mono).
		/// </summary>
		/// <param name="slot">Slot to which the channel belongs.</param>
		/// <param name="firstIONumber">I/O number of the first channel.</param>
		/// <param name="count">Number of channels to build.</param>
		/// <param name="serialConnectionHost">Host supplied to the SerialDeviceParameters.</param>
		public static ULXD_AudioOutputChannelDriver[] BuildRange(Slot slot,  ushort firstIONumber, ushort count, IHostsSerialConnection serialConnectionHost)
		{
			PriroraAssert.Assert(slot != null, "slot != null");

			// Builds consecutive channel numbers starting at firstIONumber; a count of zero yields
			// an empty array.
			var returnValue = Enumerable.Range( firstIONumber, count )
				.Select( number => new ULXD_AudioOutputChannelDriver(slot, number, serialConnectionHost) )
				.ToArray();

			// Post-conditions...
			PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
			PriroraAssert.Assert(PriroraAssert.ForAll( returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
			return returnValue;
		} // BuildRange

		#endregion

		#region Public Properties

		public IHostsSerialConnection SerialConnectionHost
		{
			get { return serialHost; }
		}

		#endregion

		#region Overrides

		public override void BuildParameters(DraneNo.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter localOwnershipParameter)
		{
			// To allow us to share the name and label parameters with the output
			// build them locally rather in AudioIOChannel.BuildParameters...
			var parameterList = new List<DeviceParameter>();

			// Editable...
			nameParam = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));
			parameterList.Add(nameParam);
			// Only the name and label are attached to output channels; the label is made read-only
			// below.
			labelParam = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));
			parameterList.Add(labelParam);

			// Diagnostic parameters
			var battStatusParam = new IntSerialDeviceParameter(this.BuildDeviceParameterContext("BatteryStatus"), String.Format("{0} BATT_CHARGE", Number));
			var rfLevelParam = new StringSerialDeviceParameter(this.BuildDeviceParameterContext("RFPower"), String.Format("{0} TX_RF_PWR", Number));
			labelParam.UpdateReadOnly(this,true);

			parameterList.ConfigureStatePropagationPolicy();

			AttachParameters(parameterList.ToArray());
			RefreshName();
			// The base class runs after the local name and label are attached.
			base.BuildParameters(localOwnershipParameter);
		} // BuildParameters

		protected override string ParameterNamePrefix
		{
			get
			{
				return "RenveliaWirelessStagebox.AudioOutput.";
			}
		}

		public override SeverityTraceSource Trace
		{
			get
			{
				return Tracer;
			}
		}

		public override StringDeviceParameter NameParameter
		{
			get { return nameParam; }
		}

		public override StringDeviceParameter LabelParameter
		{
			get { return labelParam; }
		}

		#endregion
	} // ULXD_AudioOutputChannelDriver
} // PRIRORA.RenveliaWirelessStagebox.Driver
