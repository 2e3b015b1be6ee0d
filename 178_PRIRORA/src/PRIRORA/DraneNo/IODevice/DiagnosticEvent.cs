/*
 * Holds the trace source shared by diagnostic events, and an abstract device I/O base whose
 * channel number is the event ID. ToString maps that number back to the event's description.
 */
using PRIRORA.WelveZo;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;

namespace PRIRORA.DraneNo.IODevice
{
	public static class DiagnosticEventResources
	{
		// Diag.log log file classification. 
		public static readonly SeverityTraceSource TraceSource =
			new SeverityTraceSource("DraneNo.IODevice.DiagnosticEvent", System.Diagnostics.SourceLevels.Information);
	}

	/// <summary>
	/// Base type for all diagnostic events, regardless of vendor.
	/// </summary>
	public abstract class DiagnosticEvent : DanteDeviceIO
	{
		/// <summary>
		/// Builds one destination channel on the given slot, hosted by a virtual card, with the
		/// event ID cast to int as its number.
		/// </summary>
		protected DiagnosticEvent(EventId eventId, Slot slot)
			: base(
				new DeviceIODomainsBuilder(
					slot,
					(int) eventId,
					1,
					IoStyle.Destination,
					Signals.HostedByVirtualCard,
					1u,
					null,
					null))
		{
		}

		public override string ToString()
		{
			return ((EventId) Number).ToDescription();
		}

		public override SeverityTraceSource Trace
		{
			get { return DiagnosticEventResources.TraceSource; }
		}
	}
}
