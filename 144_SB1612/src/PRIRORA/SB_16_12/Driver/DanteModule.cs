/*
 * Models a Dante module as an input audio Dante device IO with its own trace source and parameter
 * name prefix; GetPriroraConMonDeviceParametersBuilder returns the priroraParametersBuilder field.
 */
using JetBrains.Annotations;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SB_16_12.Driver {
	public class DanteModule : DanteDeviceIO {
		[NotNull]
		private IBuildsPriroraConMonDeviceParameters priroraParametersBuilder;

		[NotNull]
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.DanteModule");

		public override SeverityTraceSource Trace => TraceSource;

		[NotNull]
		protected override string ParameterNamePrefix { get; } = "SB_16_12.DanteModule.";

		/// <summary>
		/// Passes the same domain builder arguments as ChannelSwitchInput for its slot and number.
		/// </summary>
		public DanteModule([NotNull] Slot slot, int number)
			: base(new DeviceIODomainsBuilder(slot, number, 1, RoutingAssignerArgs.IoStyle.Input, Signals.Audio, 1)) {
		}

		[NotNull]
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
			return priroraParametersBuilder;
		}
	}
}
