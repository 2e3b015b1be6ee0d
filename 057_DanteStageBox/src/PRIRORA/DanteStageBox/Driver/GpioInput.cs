/*
 * Represents a GPIO input channel whose domains are built for the given slot and channel index
 * with the input IO style. It supplies its parameter prefix, trace source and con-mon builder to
 * the Dante IO base.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBox.Driver
{
	internal sealed class GpioInput : DanteDeviceIO
	{
		private IBuildsPriroraConMonDeviceParameters m_conMonParametersBuilder;

		#region Constructors

		public GpioInput(Slot slot, int channelIndex)
			: base(new GpiChannelDomainsBuilder(slot, channelIndex, NetworkTypes.RoutingAssignerArgs.IoStyle.INPUT))
		{
			// Runs only after the base constructor has already passed slot to the domains builder.
			PriroraAssert.Assert(slot != null);
		}

		#endregion

		#region Properties

		protected override string ParameterNamePrefix => "DanteStageBox.GpioInput.";

		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return m_conMonParametersBuilder;
		}

		#endregion

		#region Trace

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DanteStageBox.Driver.GpiInput");

		public override SeverityTraceSource Trace => s_trace;

		#endregion
	}
}
