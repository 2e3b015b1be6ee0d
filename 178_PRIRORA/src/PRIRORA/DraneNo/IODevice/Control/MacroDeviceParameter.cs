/*
 * Models a one-shot action. Requesting true calls the subclass's Fire between a start and a stop
 * of buffering on the host's ConMon device, while the parameter itself always reads back as false.
 * A false request is refused and nothing is sent. The ConMon device host is captured only when the
 * host is a DanteDeviceDriver. Otherwise, or after disposal, Fire still runs but without
 * buffering. The stop call sits in a finally block, so buffering is ended even if Fire throws.
 */
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A <see cref="DeviceParameter{TNativeValue,TFormattedValue}" /> which sends a momentary state when invoked.
	/// </summary>
	public abstract class MacroDeviceParameter : BoolDeviceParameter<bool>
	{
		/// <summary>
		/// Null when the host is not a DanteDeviceDriver or after Dispose, and InvokeOnConMonDevice
		/// then does nothing.
		/// </summary>
		private ConMonDeviceHost m_conMonDeviceHost;

		protected MacroDeviceParameter(ParameterContext context)
			: base(context.Host)
		{
			var host = context.Host as DanteDeviceDriver;
			if (host != null)
			{
				m_conMonDeviceHost = host.ConMonDeviceHost;
			}
		}

		private void InvokeOnConMonDevice<TReturnType>(System.Func<ConMonDevice, TReturnType> action)
		{
			// The field is read once into a local, so clearing it in Dispose cannot null it
			// between the check and the call.
			var conMonDeviceHost = m_conMonDeviceHost;
			if (conMonDeviceHost != null)
			{
				conMonDeviceHost.QueryConMonDevice(action);
			}
		}

		public sealed override void BuildNetParameter()
		{
			NetParameter = new PulseParameter(Name, this);
		}

		public sealed override bool ConvertFormattedValueToNativeValue(bool formattedValue, out bool nativeValue)
		{
			nativeValue = formattedValue;
			return true;
		}

		public sealed override bool ConvertNativeValueToFormattedValue(bool nativeValue, out bool formattedValue)
		{
			formattedValue = nativeValue;
			return true;
		}

		public override bool FormattedValue
		{
			get
			{
				// The momentary state is never held, so readers always see false, even straight
				// after firing.
				return false;
			}
		}

		public sealed override bool GetCurrentNativeValue(out bool nativeValue)
		{
			nativeValue = false;
			return true;
		}

		/// <summary>
		///   Attempts to set the value of the parameter.
		/// </summary>
		/// <param name="value">The parameter value to attempt to set.</param>
		/// <returns>
		///   <c>true</c> if the value could be set, assuming the value properties allow it; otherwise, <c>false</c>.
		/// </returns>
		public sealed override bool RequestSet(bool value)
		{
			if (!value)
			{
				return false;
			}

			return SetValueInHost(true);
		}

		protected sealed override bool SetValueInHost(bool formattedValue)
		{
			if (!formattedValue)
			{
				return false;
			}

			InvokeOnConMonDevice(StartBuffering);
			try
			{
				Fire();
			}
			finally
			{
				InvokeOnConMonDevice(StopBuffering);
			}

			return true;
		}

		protected abstract void Fire();

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					m_conMonDeviceHost = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private bool StartBuffering(ConMonDevice parameter)
		{
			return parameter.StartBuffering(this);
		}

		private bool StopBuffering(ConMonDevice parameter)
		{
			return parameter.StopBuffering(this);
		}
	}
}
