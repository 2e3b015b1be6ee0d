/*
 * Drives one audio input channel of a ULX-D receiver. BuildRange creates a run of these channels
 * that share one serial connection host. BuildParameters then creates the channel's parameters,
 * registers each serial-backed one with that host, and attaches them all before handing over to
 * the base class. UpdateFromMeterData receives metering fields parsed by ULXD_DeviceDriver and
 * turns the RF level into a bar count, so it must run only after BuildParameters has created the
 * fields it writes to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RenveliaWirelessStagebox.Driver.Parameters;
using PRIRORA.Severity;
using PRIRORA.RenveliaWirelessStagebox.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
{
	/// <summary>
	/// Summary description for ULXD_AudioInputChannelDriver.
	/// </summary>
	public class ULXD_AudioInputChannelDriver :
		AudioInputChannel
	{

		#region Private Fields 

		/// <summary>
		/// One trace source is shared by every input channel instance.
		/// </summary>
		private static readonly SeverityTraceSource Tracer =	new SeverityTraceSource(
			"RenveliaWirelessStagebox.Driver.ULXD_AudioInputChannelDriver");

		private readonly IHostsSerialConnection serialHost;
		/// <summary>
		/// Not serial-backed: this is filled only from metering samples through
		/// UpdateFromMeterData, never by a device query.
		/// </summary>
		private IntDeviceParameter rfPowerBarsParam;
		private StringSerialDeviceParameter rfLevelParam;
		private IntSerialDeviceParameter battBarsParam;
		private StringDeviceParameter nameParam;
		private StringDeviceParameter labelParam;

		#endregion

		#region Public Constructor
	        
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		public ULXD_AudioInputChannelDriver( Slot slot, int number, IHostsSerialConnection serialConnectionHost)
			:base( new AudioChannelDomainsBuilder( slot, number, 1, RoutingAssignerArgs.IoStyle.Analog))
		{
			this.serialHost = serialConnectionHost;
		} // Construct

		#endregion

		#region Static Factory

		/// <summary>
		/// Builds an array of Audio Input Channel Devices.
		/// </summary>
		/// <param name="slot">Slot to which the channel belongs.</param>
		/// <param name="firstIONumber">I/O number of the first channel.</param>
		/// <param name="count">Number of channels to build.</param>
		/// <param name="serialConnectionHost">Host supplied to the SerialDeviceParameters.</param>
		public static ULXD_AudioInputChannelDriver[] BuildRange(Slot slot, ushort firstIONumber, ushort count, IHostsSerialConnection serialConnectionHost)
		{
			// The slot is checked before any channel is built, because every channel's domains
			// builder uses it.
			PriroraAssert.Assert(slot!=null, "slot != null");

			// Channel numbers run upward from firstIONumber; for example, firstIONumber 1 and
			// count 4 give channels 1, 2, 3 and 4.
			var returnValue = Enumerable.Range( firstIONumber, count )
				.Select( number => new ULXD_AudioInputChannelDriver(slot, number, serialConnectionHost) )
				.ToArray();

			// Post-conditions...
			PriroraAssert.Assert( returnValue.Length == count,  "returnValue.Length == count");
			// Every entry comes from a constructor call, so these checks confirm the shape of the
			// array rather than filter it.
			PriroraAssert.Assert(PriroraAssert.ForAll( returnValue, c => c != null ), "One or more result entries are null.");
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

		protected override string ParameterNamePrefix
		{
			get
			{
				// Parameter names are built from this prefix, so it keeps input names apart from
				// the output channel's prefix.
				return "RenveliaWirelessStagebox.AudioInput.";
			}
		}

		public override SeverityTraceSource Trace
		{
			get
			{
				return Tracer;
			}
		}

		public override void BuildParameters(DraneNo.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter localOwnershipParameter)
		{
			// To allow us to share the name and label parameters with the output
			// build them locally rather in AudioIOChannel.BuildParameters...
			var parameterList = new List<DeviceParameter>();

			// Editable...
			nameParam = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));
			parameterList.Add(nameParam);
			labelParam = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));
			parameterList.Add(labelParam);
			// The label is shown but cannot be edited from this channel.
			labelParam.UpdateReadOnly(this, true);

			// Gain & mute...
			var micGainParameter = new GainSerialDeviceParameter(
				this.BuildDeviceParameterContext("MicGain"),
				String.Format("{0} AUDIO_GAIN", Number),
				new DecibelRange { LowerLimitDecibels = 0, UpperLimitDecibels = 60 },
				18
			);
			// The device command embeds the channel number, so channel 2 sends "2 AUDIO_GAIN".
			parameterList.Add(micGainParameter);
			micGainParameter.Colour = LedColourType.Green;
			micGainParameter.IsSnapshottable = true;

			// Mute travels over serial as one of the two wire values "on" and "off".
			var muteParameter = new BoolSerialDeviceParameter(
				this.BuildDeviceParameterContext("Mute"),
				String.Format("{0} AUDIO_MUTE", Number),
				"on",
				"off"
				);
			parameterList.Add(muteParameter);
			muteParameter.Colour = LedColourType.Yellow;
			muteParameter.IsSnapshottable = true;

			// Diagnostic parameters
			rfLevelParam = new StringSerialDeviceParameter(this.BuildDeviceParameterContext("RFPowerLevel"), String.Format("{0} TX_RF_PWR", Number));
			rfLevelParam.UpdateReadOnly(this,true);
			parameterList.Add(rfLevelParam);

			var battStatusParam = new IntSerialDeviceParameter(this.BuildDeviceParameterContext("BatteryStatus"), String.Format("{0} BATT_CHARGE", Number));
			battStatusParam.UpdateReadOnly(this,true);
			parameterList.Add(battStatusParam);

			rfPowerBarsParam = new IntDeviceParameter(this.BuildDeviceParameterContext("RFPowerBars"), RfPower.IntegerSet, RfPower.Minimum);
			rfPowerBarsParam.UpdateReadOnly(this, true);
			// Stays disabled until the first metering sample arrives, so no default bar count is
			// shown as live.
			rfPowerBarsParam.IsEnabled = false;
			parameterList.Add(rfPowerBarsParam);

			battBarsParam = new IntSerialDeviceParameter(this.BuildDeviceParameterContext("BatteryBars"), String.Format("{0} BATT_BARS", Number));
			battBarsParam.UpdateReadOnly(this,true);
			parameterList.Add(battBarsParam);

			// Only parameters that implement ISerialDeviceParameter get the serial host: gain,
			// mute, RF level, battery status and battery bars.
			parameterList.OfType<ISerialDeviceParameter>().ForEach(RegisterSerialHost);

			// The propagation policy is set on the complete list, so it must come after every
			// parameter has been added.
			parameterList.ConfigureStatePropagationPolicy();

			AttachParameters(parameterList.ToArray());
			// RefreshName runs after attaching, once nameParam and labelParam exist.
			RefreshName();
			// The base class is called last, after this channel's own parameters are attached.
			base.BuildParameters(localOwnershipParameter);
		} // BuildParameters

		// Updates the RF power bars from a metering sample.
		public void UpdateFromMeterData(Dictionary<String, String> meterData)
		{
			string rfLevelValue = meterData["rfLevel"];
			if (rfLevelValue != null)
			{
				// The RF level is scaled and rounded up; for example, "100" gives 100 / 19.1667 =
				// 5.22, which becomes 6 bars, and "0" gives 0.
				var barCount = Convert.ToInt32(Math.Ceiling((Int32.Parse(rfLevelValue) / 19.166666666666668)));
				// If the RF power text is missing or reads "UNKN", RfPower.Unknown replaces the
				// computed count.
				rfPowerBarsParam.ProcessNativeValue((rfLevelParam?.FormattedValue == null || rfLevelParam.FormattedValue.Equals("UNKN") ? RfPower.Unknown : barCount));
				rfPowerBarsParam.IsEnabled = true;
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

		#region Private Methods

		private void RegisterSerialHost(ISerialDeviceParameter parameter)
		{
			// Uses the host passed in at construction, so all channels from one BuildRange talk
			// over the same connection.
			parameter.RegisterSerialConnectionHost( this.SerialConnectionHost );
		}
		

 		#endregion
		#endregion
	} // ULXD_AudioInputChannelDriver
} // PRIRORA.RenveliaWirelessStagebox.Driver
