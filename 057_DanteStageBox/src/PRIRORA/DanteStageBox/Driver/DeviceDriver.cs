/*
 * Base device driver for the stage box. It passes the host and index from the construction args to
 * the Dante driver base and keeps the channel ranges it was given. Ownership context comes from
 * the protected enforcer field.
 */
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBox.Driver
{
	internal abstract class DeviceDriver : PriroraDanteDeviceDriver, IOwnable
	{
		internal DeviceDriver(DeviceDriverConstructionArgs args, DanteChannelRanges danteChannelRange)
			: base(args.DevicesHost, args.IndexOnHost)
		{
			PriroraAssert.Assert(danteChannelRange != null);

			DanteChannelRange = danteChannelRange;
		}

		IOwnershipContext IOwnable.OwnershipContext => OwnershipEnforcer.OwnershipContext;

		public override string ParameterNamePrefix => "DanteStageBox.Device.";

		public override DanteChannelRanges DanteChannelRanges => DanteChannelRange;

		private readonly DanteChannelRanges DanteChannelRange;
		protected LocalOwnershipEnforcer OwnershipEnforcer;

		/// <summary>
		/// The enforcer is disposed only on explicit disposal; the finally block makes base
		/// disposal run even if that call throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					OwnershipEnforcer.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
