/*
 * Defines the A16.D16 driver as a thin subclass of the shared stage-box driver. Its attributes
 * declare its classification key and channel layout, and its overrides supply its own trace
 * sources and turn off overheating announcements. A nested factory, built from a classification,
 * creates a driver for a given host and index.
 */
namespace PRIRORA.A16_D16.Driver
{
	using System.Diagnostics;

	using DanteFacade;

	using IODevice;

	using MixedFormatStageBox.Annotations;
	using MixedFormatStageBox.Driver;
	using MixedFormatStageBox.Driver.Construction;

	using NetworkTypes.IODevice;

	using Severity;

	using PRIRORA.DraneNo.IODevice;
	using PRIRORA.DraneNo.IODevice.Construction;

	[DeviceClassification("A16.D16", false)]
	[MixedFormatStageBox.Driver.DeviceSpecification(16, 16,
						 new ushort[] { 9, 10, 11, 12 }, false,
						 4, 4, true,
						 16, 16, 1, 2, 0,
						 ImplementsPriroraConMonProtocol = true)]
	[DeviceContracts]
	public sealed class DeviceDriver : PRIRORA.MixedFormatStageBox.Driver.DeviceDriver
	{
		public DeviceDriver(IHostsDevices host, ushort indexOnHost)
			: base(host, indexOnHost)
		{
		}

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("A16_D16.Driver.DeviceDriver");

		// Fixed at Information level, unlike trace, which is created with only a name.
		private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("A16_D16.Driver.DeviceDriver(info)", SourceLevels.Information);

		public override SeverityTraceSource Trace => trace;
		public override SeverityTraceSource InfoTrace => infoTrace;

        public override bool ShouldAnnounceOverheating => false;

		internal sealed class Factory : DriverFactory<DeviceDriver>
		{
			internal Factory(DeviceClassification classification)
				: base(classification)
			{
			}

			/// <summary>
			/// Each call returns a new driver bound to the given host and index on that host.
			/// </summary>
			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
			{
				return new DeviceDriver(host, indexOnHost);
			}
		}
	}
}
