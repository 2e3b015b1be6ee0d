/*
 * Controller for a secondary port. It creates only the base port functions, then tells the driver
 * that control initialisation is complete.
 */
using PRIRORA.Blacklight;

namespace Blacklight.GenericControl
{
	internal class SecondaryBlacklightPortController : BlacklightPortController
	{
		public SecondaryBlacklightPortController(SecondaryBlacklightPortDriver blacklightPortDriver) : base(blacklightPortDriver)
		{
		}

		public override void InitControl()
		{
			base.InitControl();
			Driver.HandleInitControlComplete();
		}
	}
}
