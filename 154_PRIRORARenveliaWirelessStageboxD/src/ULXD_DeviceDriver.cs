/*
 * Abstract base driver for ULX-D receivers. It builds connection address and status parameters,
 * then attaches them in a second stage after the base attach. When the connection comes up it
 * turns on metering. It parses incoming SAMPLE messages into named fields and sends them to the
 * matching audio input channel, and passes every other message to the base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.RenveliaWirelessStagebox.Driver.Construction;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
{
	/// <summary>
	/// Device Driver for all ULX-D devices.
	/// </summary>
	public abstract class ULXD_DeviceDriver : DeviceDriver
	{
		#region Private fields

		private StringDeviceParameter connectionAddressParam;
		private BoolDeviceParameter connectionStatusParameter;
		/// <summary>
		/// Set in BuildDeviceParameters and read in AttachDeviceParameters, so building must happen
		/// before attaching.
		/// </summary>
		protected List<DeviceParameter> m_parameters;

		#endregion

		#region Constructors

		#region protected internal

		protected ULXD_DeviceDriver(IHostsDevices host, ushort indexOnHost)
			: base(host, indexOnHost)
		{ }

		#endregion
		#endregion

		#region Base override methods

		protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			// The driver passes itself as the serial host, so every channel's serial parameters
			// send through this device.
			return new ULXD_AudioDeviceIOBuilder(this);
		}

		protected override void BuildDeviceParameters()
		{
			var parameterList = new List<DeviceParameter>();

			connectionAddressParam = new StringDeviceParameter(this.BuildDeviceParameterContext("ConnectionAddress"));
			parameterList.Add(connectionAddressParam);

			// A switch parameter that starts off.
			connectionStatusParameter = new SwitchDeviceParameter(this.BuildDeviceParameterContext("ConnectionStatus"), false);
			parameterList.Add(connectionStatusParameter);

			m_parameters = parameterList;

			m_parameters.ConfigureStatePropagationPolicy();

			// The base build runs after the local list and its policy are in place.
			base.BuildDeviceParameters();
		} // BuildDeviceParameters

		protected override void AttachDeviceParameters(IONet.Domains.Host netHost)
		{
			// The base attach runs first; these parameters are added afterwards as a second stage.
			base.AttachDeviceParameters(netHost);
			// do the second stage parameter attach here...
			foreach (DeviceParameter parameter in m_parameters.WhereNotNull())
			{
				AttachParameter(parameter);
			}
		} // AttachDeviceParameters

		protected override StringDeviceParameter GetConnectionAddressParameter()
		{
			return connectionAddressParam;
		} // GetConnectionAddressParameter

		protected override BoolDeviceParameter GetConnectionStatusParameter()
		{
			return connectionStatusParameter;
		} // GetConnectionStatusParameter

		// Only to be called once the connection has been established.
		private void EnableMetering()
		{
			// Enable metering messages.
			this.SendSetMessage("0 METER_RATE", "1000");
		}

		/// <summary>
		/// Metering is enabled before the base class handles the change, and only when the
		/// connection comes up.
		/// </summary>
		protected override void HandleConnectionStateChanged( bool isConnected )
		{
			if (isConnected)
			{
				// Peripheral stuff that needs to happen on connect
				this.EnableMetering();
			}

			base.HandleConnectionStateChanged(isConnected);
		} // HandleConnectionStateChanged

		// local helper methods

		protected override bool ParseAndProcessMessage(string message)
		{
			// Splits the message into tokens that are either runs without whitespace or braces, or
			// one brace block from the first "{" to the last "}"; for example, "SAMPLE 2 x y 100
			// z" gives index "2", antenna "y", RF "100" and audio "z".
			var matches = Regex.Matches(message, @"[^\s{}]+|\{.*\}");

			// if message has at least one match and is an update
			if (matches.Count > 0 && matches[0].Value.Equals("SAMPLE"))
			{
				bool hasFormatted = true;
				var stringChunks = new Dictionary<string, string>();
				// Copies the token at a position into a named field and logs an error if the
				// message is too short.
				Func<int, string, bool> bindIoMeasure = (key, name) =>
				{
					if (matches.Count > key)
					{
						stringChunks.Add(name, matches[key].Value);

						return true;
					}

					Trace.TraceEvent( TraceEventType.Error, 0, "ParseAndProcessMessage: Invalid index ({0}) for key ('{1}') in metering message [{2}]", key, name, message );
					return false;
				};

				ushort index;
				// Token 1 must be an unsigned 16-bit channel number; otherwise the sample is
				// rejected.
				if (matches.Count <= 1 || !ushort.TryParse(matches[1].Value, out index))
				{
					Trace.TraceEvent( TraceEventType.Error, 0, "ParseAndProcessMessage: Malformed metering message [" + message + "]" );
					return false;
				}

				// The &= operator does not short-circuit, so all three fields are tried and each
				// missing one is logged.
				hasFormatted &= bindIoMeasure(3, "antennaStatus");
				hasFormatted &= bindIoMeasure(4, "rfLevel");
				hasFormatted &= bindIoMeasure(5, "audioLevel");

				// The channel number is 1-based and the input collection is 0-based, so sample
				// index 2 updates input 1; inputs that are not ULX-D drivers are skipped.
				if (hasFormatted)
				{
					(GetDeviceIOCollection(SubHostId.Audio).GetInput((ushort) (index - 1)) as ULXD_AudioInputChannelDriver)
						?.UpdateFromMeterData(stringChunks);
				}

				return hasFormatted;
			}

			// process the update in the base class if it's not a meter sample
			return base.ParseAndProcessMessage(message);
		}//ParseAndProcessMessage
		#endregion
	} // class ULXD_DeviceDriver
} // namespace PRIRORA.RenveliaWirelessStagebox.Driver
