/*
 * Base controller for one blacklight port. It holds the port driver and a function-id builder made
 * from that driver. On InitControl it creates functions bound to the driver: the name and fitted
 * functions and a redundancy reporter. The constructor must run first, because InitControl relies
 * on the id builder it creates. The error-state reporter and the signal-lock and redundancy
 * assigner functions exist only when Options.Options.IsBroadcastFamily is true.
 */
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.IODevice.GenericControl.Reporting;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal abstract class BlacklightPortController : Controller
	{
		private readonly BlacklightPortDriver blacklightPortDriver;
		private readonly BlacklightPortErrorStateReporter errorStateReporter;
		private readonly BlacklightPortFunctionIdBuilder functionIdBuilder;

		protected BlacklightPortController(BlacklightPortDriver blacklightPortDriver)
		{
			PriroraAssert.Assert(blacklightPortDriver != null);
			this.blacklightPortDriver = blacklightPortDriver;
			// Goes through the Driver property, whose assertion holds only because the field was
			// assigned on the line above.
			functionIdBuilder = new BlacklightPortFunctionIdBuilder(Driver);
			if (Options.Options.IsBroadcastFamily)
				errorStateReporter = new BlacklightPortErrorStateReporter(this.blacklightPortDriver);
		}

		public BlacklightPortDriver Driver
		{
			get
			{
				PriroraAssert.Assert(blacklightPortDriver != null);
				return blacklightPortDriver;
			}
		}

		/// <summary>
		/// Null unless the broadcast-family option was set when this controller was constructed.
		/// </summary>
		public BlacklightPortErrorStateReporter BlacklightPortErrorStateReporter => errorStateReporter;

		protected BlacklightPortFunctionIdBuilder FunctionIdBuilder => functionIdBuilder;

		public override void InitControl()
		{
			base.InitControl();
			// The created functions are not stored by this class.
			new HardwareComponentNameAssignerFunction(FunctionIdBuilder.BuildFunctionId("PortName"), blacklightPortDriver);
			new HardwareIsFittedAssignerFunction(FunctionIdBuilder.BuildFunctionId("PortIsFitted"), blacklightPortDriver);
			if (Options.Options.IsBroadcastFamily)
			{
				new SignalLockAssignerFunction(FunctionIdBuilder.BuildFunctionId("BlacklightPortSignalLock"), blacklightPortDriver);
				new RedundancyAssignerFunction(FunctionIdBuilder.BuildFunctionId("BlacklightPortRedundancy"), blacklightPortDriver);
			}
			// Created whatever the broadcast-family option is, unlike the redundancy assigner
			// above.
			new RedundancyReporter(blacklightPortDriver);
		}
	}
}
