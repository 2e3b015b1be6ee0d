/*
 * Output-only counter that holds a device's event count natively as uint and shows it as int on
 * the network side. Reads and propagation are routed through the ConMon value manager extensions,
 * while string sets and host writes are refused. On each formatted-value update it writes a
 * Verbose trace line naming the device, found through the net domain registry. The line reports
 * whether the count was first discovered, was reset because it dropped below the last traced
 * value, or changed.
 */
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Scheduling;

namespace PRIRORA.DraneNo.IODevice.Control
{
	public sealed class EventCountDeviceParameter : DeviceParameter<uint, int>, ISupportsConMonValueManager
	{
		public sealed class Factory : ParameterFactory
		{
			public Factory()
			{
			}

			/// <summary>
			/// The behaviours array is ignored; every build yields a plain
			/// EventCountDeviceParameter for the context.
			/// </summary>
			protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
			{
				return new EventCountDeviceParameter(context);
			}
		}

		public EventCountDeviceParameter(ParameterContext context)
			: base(context.Host)
		{
			Name = context.Name;
		}

		#region Implementation of ISupportsConMonValueManager

		IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get; set; }

		#endregion

		public override void BuildNetParameter()
		{
			NetParameter = new IntParameter(Name, this);
		}

		private string DeviceName
		{
			get
			{
				// Null is returned when the host is not a DeviceIO, has no parameterised net
				// domain, or its host ID is not found in NetManager's domain registry; a null name
				// suppresses tracing.
				var deviceIo = Host as DeviceIO;
				var parameterisedDomain = deviceIo?.ParameterisedNetDomain;
				if (parameterisedDomain == null)
					return null;

				var domainName = NetManager.Instance.Domains.Lookup(new Address(parameterisedDomain.Address.HostID));

				return domainName != null ? domainName.ToString() : null;
			}
		}

		private void TraceEventValueChange()
		{
			var deviceName = DeviceName;
			if (deviceName == null)
				return;

			var initDescription = $"{deviceName}: count of event [{Host}]";

			// The first traced update has no previous value, so it is reported as discovered.
			// Example: last 10, now 3 logs reset; last 3, now 10 logs changed; equal values also
			// log changed.
			if (lastReceivedValue == null)
				Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} discovered to be {1}.", initDescription, FormattedValue);
			else
			{
				if (lastReceivedValue.Value > FormattedValue)
					Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} reset to {1}.", initDescription, FormattedValue);
				else
					Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} changed to {1}.", initDescription, FormattedValue);
			}

			// This line is reached only when a device name was found. Updates while the name is
			// null therefore leave the baseline as it was, and the next traced update compares
			// against that older value.
			lastReceivedValue = FormattedValue;
		}

		#region Overrides of FormattedOutputParameter<T>

		protected override void OnFormattedValueUpdated()
		{
			base.OnFormattedValueUpdated();
			TraceEventValueChange();
		}

		#endregion

		protected override bool AreConsideredEqual(int first, int second)
		{
			return first == second;
		}

		public override bool ConvertFormattedValueToNativeValue(int formattedValue, out uint nativeValue)
		{
			// The cast keeps the bit pattern in an unchecked context, so conversion always
			// succeeds; for example, uint 4294967295 maps to int -1 and back.
			nativeValue = (uint)formattedValue;
			return true;
		}

		public override bool ConvertNativeValueToFormattedValue(uint nativeValue, out int formattedValue)
		{
			formattedValue = (int)nativeValue;
			return true;
		}

		public override bool GetCurrentNativeValue(out uint nativeValue)
		{
			return SlavedToPriroraConMonDeviceComponentExtensions
				.Instance
				.GetCurrentNativeValue((this as ISupportsConMonValueManager)?.ConMonValueManager, out nativeValue);
		}

		protected override bool SetValue(string paramValue)
		{
			// String sets are rejected, so the value can only come from the device side.
			return false;
		}

		public override string AcceptedValues => null;

		/// <summary>
		/// Host writes always fail, consistent with the network parameter being output-only for
		/// this count.
		/// </summary>
		protected override bool SetValueInHost(int formattedValue)
		{
			return false;
		}

		protected override bool ShouldPropagateReceivedNativeValue(uint nativeValue, bool isValueFromBulkStatus)
		{
			// The extensions check runs first and can block propagation; only if it passes does
			// the base rule decide.
			var shouldPropagate = SlavedToPriroraConMonDeviceComponentExtensions.Instance
				.ShouldPropagateReceivedNativeValue(nativeValue, this);
			if (!shouldPropagate)
				return false;

			return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
		}

		protected override bool IsFormattedValueSetViaDependency
		{
			get
			{
				return SlavedToPriroraConMonDeviceComponentExtensions.Instance
					.GetCurrentRequestedValueIsFromDependencyThread(
						(this as ISupportsConMonValueManager)?.ConMonValueManager);
			}
		}

		private int? lastReceivedValue;
	}
}
