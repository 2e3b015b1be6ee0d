using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib;
using DraneNo.IODevice;

namespace PRIRORA.DraneNo.IODevice
{
    /// <summary>
    /// Base implementation of a Dante device driver that is controlled over a text based connection.
    /// </summary>
	public abstract class SerialDanteDeviceDriver : DanteDeviceDriver, IHostsConfigurableSerialConnection, IHostsSerialConnection
	{
 
		private readonly SerialConnection serialConnection = new SerialConnection();
		private readonly Dictionary<string, PRIRORA.IODevice.Parameter.DeviceParameter> registeredParameters=
			new Dictionary<string, PRIRORA.IODevice.Parameter.DeviceParameter>();
		//----------------------------------------------------------------------------------------------------------------------------

		#region Properties 

		public abstract bool IsConnectionAllowed { get; }
		protected abstract string ConnectionAllowedDebugString { get; }
		protected abstract string ConnectionAddress { get; set; }
		protected abstract int ConnectionPort { get; set; }

		#endregion

		//----------------------------------------------------------------------------------------------------------------------------

		#region Public Interface 

		public abstract bool SendGetMessage(String command);
		
		public abstract bool SendSetMessage(String parameter, String value);
		
		#endregion

		#region Received Data Handling

		/// <summary>
		/// Parse messages received from the Hardware
		/// </summary>
		protected abstract bool ParseAndProcessMessage(string message);
		/// <summary>
		/// Build a packet of data and return it ready to be sent over the client socket to the device.
		/// </summary>
		protected abstract bool BuildData(IEnumerable<string> messages, out string data);
		/// <summary>
		/// Process data received from the device and divide it into messages.
		/// </summary>
		protected abstract bool ProcessData(string dataToParse, out string[] messages);

		#endregion

		//----------------------------------------------------------------------------------------------------------------------------

		#region Business Logic 

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="host">Host device</param>
		/// <param name="indexOnHost">Index on host</param>
		protected SerialDanteDeviceDriver(IHostsDevices host, ushort indexOnHost )
			: base(host, indexOnHost)
		{
			// Routes every chunk of received text into ProcessData and then
			// ParseAndProcessMessage; Dispose passes null here to detach the handler.
			serialConnection.SetClientMessageRecievedDelegate(HandleDataReceived);
			serialConnection.ConnectionStateChanged += HandleSerialConnectionStateChanged;
		}

		/// <summary>
		/// See base doc.
		/// </summary>
		public override void BuildConMonDeviceHost()
		{
			
		}

		protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment)
		{
			return null;
		}

		/// <summary>
		/// Updates the read-only and enabled state of the serial parameters from the connection state.
		/// </summary>
		private void UpdateSerialParameterStates()
		{
			// A single applier holds the connection state, so read-only and enabled flags on every
			// collected parameter come from one snapshot.
			var stateApplier= new ConnectionStateApplier();
			List<PRIRORA.IODevice.Parameter.DeviceParameter> serialParameters=new List<PRIRORA.IODevice.Parameter.DeviceParameter>();
			// header:
			serialParameters.AddRange(Parameters.Where(param => param is ISerialDeviceParameter));
			var audioCollection = GetDeviceIOCollection(SubHostId.Audio);
			// With no audio collection built yet, only the device-level parameters are updated.
			if (audioCollection != null)
			{
				foreach (DanteDeviceIO device in audioCollection.Inputs.Cast<DanteDeviceIO>())
				{
					 // audio ch params 
					serialParameters.AddRange(device.DeviceParameters.Where(sub => sub is ISerialDeviceParameter));
				}
			}
			stateApplier.isConnected = serialConnection.Connected;
			// Read-only is applied under the "IsSerialConnected" reason, so other read-only
			// reasons on the same parameter are left as they are.
			serialParameters.ForEach(stateApplier.ApplyReadOnly);
			serialParameters.ForEach(stateApplier.ApplyEnabled);
			// Values are refreshed only after the read-only and enabled flags have been set for
			// the current connection state.
			serialParameters.OfType<ISerialDeviceParameter>().ForEach(serialParameter => serialParameter.TryRefreshValueFromHost());
		}

		/// <summary>
		/// Overridden HandleBuiltAndRegisteredIO to update the serial parameters.
		/// </summary>
		protected override void HandleBuiltAndRegisteredIO()
		{
			// The base call must run first so the channel parameters exist before their serial
			// state is applied.
			base.HandleBuiltAndRegisteredIO();
			UpdateSerialParameterStates();
		}

		/// <summary>
		/// Overridden HandleIsOnlineChanged to reconnect to the device.
		/// </summary>
		protected override void HandleIsOnlineChanged()
		{
			// Reconnect runs before the base handler, so the connection has already been dropped
			// or reopened when the base reacts to the online change.
			Reconnect();
			base.HandleIsOnlineChanged();
		}

		protected virtual void HandleConnectionAllowedChanged()
		{
			Reconnect();
		}

		protected virtual void HandleConnectionAddressChanged()
		{
			Reconnect();
		}

		protected virtual void HandleConnectionPortChanged()
		{
			Reconnect();
		}

		protected virtual void HandleConnectionStateChanged( bool isConnected)
		{
			UpdateSerialParameterStates();
		}

		bool IHostsSerialConnection.IsConnected => serialConnection.Connected;

		private void HandleSerialConnectionStateChanged(object sender, EventArgs e)
		{
			// A missing connection counts as disconnected.
			HandleConnectionStateChanged(serialConnection?.Connected ?? false);
		}
		
        /// <summary>
        /// Registers a parameter under a name so that it can be looked up when messages arrive.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
		public bool RegisterForParameterUpdates(string parameterName, PRIRORA.IODevice.Parameter.DeviceParameter parameter)
		{
            // Null names are rejected, but a duplicate trimmed name makes Dictionary.Add throw
            // rather than return false.
            if (parameterName == null)
            {
                return false; // Param can't be managed without a Name.
            }
			// Names are trimmed on both registration and lookup, so " Gain" and "Gain" map to the
			// same entry.
			registeredParameters.Add(parameterName.Trim(), parameter);
			return true;
		}

		protected bool TryGetRegisteredParameterForName(string parameterName, out PRIRORA.IODevice.Parameter.DeviceParameter parameter)
		{
			parameter = null;
			// A null name is a plain miss; the out value stays null.
			return parameterName != null && registeredParameters.TryGetValue(parameterName.Trim(), out parameter);
		}

		/// <summary>
		/// Behavior of the data extracted from the received data will be determined by overriding
		/// the <see cref="ParseAndProcessMessage"/>.
		/// </summary>
		private void HandleDataReceived(string receivedData)
		{
			// When ProcessData fails, the whole chunk is dropped and no message is parsed.
			if (ProcessData(receivedData, out var messages))
			{
				foreach (string message in messages)
				{
					// A malformed message is only traced; the remaining messages in the same chunk
					// are still processed.
					if (!ParseAndProcessMessage(message))
					{
						Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
							"ClientReadCallback: Malformed Message");
					}
				}
			}
		}

		/// <summary>
		/// Drops the current connection and connects to the device again when allowed.
		/// </summary>
		private void Reconnect()
		{
			// The existing connection is always closed first, so a change of address, port or
			// permission never leaves the old link open.
			serialConnection?.Disconnect(false);

            // Connects only when allowed, online and given a non-blank address; otherwise the
            // driver stays disconnected.
            if (IsConnectionAllowed && IsOnline && !string.IsNullOrWhiteSpace(ConnectionAddress))
				serialConnection?.Connect(ConnectionAddress, ConnectionPort);
		}

		/// <summary>
		/// Sends data to the device.
		/// </summary>

		protected void SendData(string dataToSend)
		{
			serialConnection?.SendData(dataToSend);
		}

		/// <summary>
		/// Disposes the object and the connection.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Teardown order: clear lookups, detach the state and data handlers, clear the
					// endpoint, then close, so closing raises no callbacks into this driver.
					registeredParameters.Clear();
					serialConnection.ConnectionStateChanged -= HandleSerialConnectionStateChanged;
					serialConnection?.SetClientMessageRecievedDelegate(null);
					ConnectionAddress = null;
					ConnectionPort = 0;
					serialConnection?.Disconnect(false);
				}
			}
			finally
			{
				// The base dispose runs even if the teardown throws.
				base.Dispose(disposing);
			}
		}
		#endregion

		//----------------------------------------------------------------------------------------------------------------------------
		#region Private Fields/Helper

		private sealed class ConnectionStateApplier
		{
			public bool isConnected;

			internal void ApplyReadOnly(PRIRORA.IODevice.Parameter.DeviceParameter parameter)
			{
				// The parameter is read-only while there is no connection.
				parameter.UpdateReadOnly("IsSerialConnected", !this.isConnected, true);
			}

			internal void ApplyEnabled(PRIRORA.IODevice.Parameter.DeviceParameter parameter)
			{
				parameter.IsEnabled = this.isConnected;
			}
		}
		#endregion

		#region Thin Interface for Plugins 

		string IHostsConfigurableSerialConnection.ConnectionAllowedDebugString => ConnectionAllowedDebugString;
		SerialConnection IHostsConfigurableSerialConnection.ProcessSescConfigReport => serialConnection;
		string IHostsConfigurableSerialConnection.ConnectionAddress { get => ConnectionAddress; set => ConnectionAddress = value; }
		int IHostsConfigurableSerialConnection.ConnectionPort { get => ConnectionPort; set => ConnectionPort = value; }

		#endregion
	}
}
