using System.Threading.Tasks;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A <see cref="DeviceParameter{TNativeValue,TFormattedValue}" /> whose values are set and retrieved over a serial
	///   connection.
	/// </summary>
	/// <typeparam name="TFormattedValue"></typeparam>
	public abstract partial class SerialDeviceParameter<TFormattedValue>
		: PRIRORA.IODevice.Parameter.DeviceParameter<string, TFormattedValue>, ISerialDeviceParameter
	{
		private readonly string m_serialParameterName;
		private IHostsSerialConnection m_serialConnectionHost;
		private Task m_sendTask;
		private ulong m_sentValueTimestamp;
		private TFormattedValue m_sentValue;
		private ulong m_receivedValueTimestamp;
		private string m_receivedNativeValue;
		private ulong m_requestedValueTimestamp;
		private TFormattedValue m_requestedValue;

		#region Constructors

		protected SerialDeviceParameter(PRIRORA.IODevice.Parameter.IHostsDeviceParameters host, string serialParameterName)
			: base(host)
		{
			m_serialParameterName = serialParameterName;
		}

		#endregion

		#region Methods

		void ISerialDeviceParameter.RegisterSerialConnectionHost(IHostsSerialConnection newHost)
		{
			if (newHost == null || m_serialConnectionHost != null)
			{
				return;
			}

			m_serialConnectionHost = newHost;
			m_serialConnectionHost.RegisterForParameterUpdates(m_serialParameterName, this);
			TryRefreshValueFromHost();
		}

		/// <summary>
		///   Attempts to retreive an updated native value from the host.
		/// </summary>
		/// <returns><c>true</c> if the value was refeshed; <c>false</c> otherwise.</returns>
		public bool TryRefreshValueFromHost()
		{
			// A missing host or a disconnected link both report false and send nothing.
			if (m_serialConnectionHost?.IsConnected ?? false)
			{
				m_serialConnectionHost.SendGetMessage(m_serialParameterName);

				return true;
			}

			return false;
		}

		/// <summary>
		///   Called when the parameter's value needs to be set in the host.
		/// </summary>
		/// <param name="formattedValue">The parameter's value.</param>
		protected override sealed bool SetValueInHost(TFormattedValue formattedValue)
		{
			if (m_serialConnectionHost != null)
			{
				// The timestamp marks a pending request; FormattedValueNeedsProcessing compares it
				// with the time of the last send.
				m_requestedValueTimestamp = EnvironmentEx.TickCount64;
				m_requestedValue = formattedValue;

				// Only one send runs at a time; a newer request simply replaces m_requestedValue
				// and waits for the running send to finish.
				if (m_sendTask == null || m_sendTask.IsCompleted)
				{
					SendRequestedValue();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		///   Processes the native value.
		/// </summary>
		/// <param name="nativeValue">The parameter's native value.</param>
		/// <param name="isValueFromBulkStatus">
		///   <c>true</c> if the value originated in a bulk status message; <c>false</c> otherwise.
		/// </param>
		/// <returns>A boolean value indicating whether the value was processed.</returns>
		public override bool ProcessNativeValue(string nativeValue, bool isValueFromBulkStatus)
		{
			// Host values are dropped while a newer local request is still waiting to be sent, so
			// a stale echo cannot overwrite it.
			if (FormattedValueNeedsProcessing)
			{
				return false;
			}

			bool isValueProcessed = base.ProcessNativeValue(nativeValue, isValueFromBulkStatus);
			if (isValueProcessed)
			{
				m_receivedValueTimestamp = EnvironmentEx.TickCount64;
				m_receivedNativeValue = nativeValue;
			}

			return isValueProcessed;
		}

		/// <summary>
		///   Gets the native value of this instance.
		/// </summary>
		/// <param name="nativeValue">The native value.</param>
		/// <returns><c>true</c> if called succeeded; <c>false</c> if this instance has no value</returns>
		public sealed override bool GetCurrentNativeValue(out string nativeValue)
		{
			nativeValue = m_receivedNativeValue;
			return ReceivedAnyConfirmedValue;
		}

		private void OnSendTaskCompleted(Task completedTask)
		{
			SendRequestedValue();
		}

		#endregion

		#region Properties

		private bool FormattedValueNeedsProcessing
		{
			get
			{
				// Worked example: requested at tick 500 and last sent at tick 400 means a value is
				// still pending.
				return m_requestedValueTimestamp > m_sentValueTimestamp;
			}
		}

		private bool HasFormattedValue
		{
			get
			{
				return m_sentValueTimestamp != 0UL;
			}
		}

		private bool ReceivedAnyConfirmedValue
		{
			get
			{
				return m_receivedValueTimestamp != 0UL;
			}
		}

		private TFormattedValue FormattedValue
		{
			get
			{
				TFormattedValue nativeValue;
				ConvertNativeValueToFormattedValue(m_receivedNativeValue, out nativeValue);

				if (HasFormattedValue && ReceivedAnyConfirmedValue)
				{
					// The newer of the last sent value and the last confirmed received value wins;
					// if neither exists, the default value is returned.
					return (m_sentValueTimestamp > m_receivedValueTimestamp) ? m_sentValue : nativeValue;
				}
				else if (HasFormattedValue)
				{
					return m_sentValue;
				}
				else if (ReceivedAnyConfirmedValue)
				{
					return nativeValue;
				}
				else
				{
					return default(TFormattedValue);
				}
			}
		}

		#endregion
	}
}
