/*
 * Builds the Dante module objects for a slot, one for each number.
 */
using PRIRORA.SB_16_12.Driver;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;

namespace SB_16_12.Driver
{
	internal sealed class DanteModuleIOBuilder : SourceDeviceIOBuilder<DanteDeviceIO>
	{
		public DanteModuleIOBuilder()
		{
		}

		protected override DanteDeviceIO BuildOne(Slot slot, int number)
		{
			// Module number 2 gets DanteModuleWithSrc; every other number gets a plain
			// DanteModule.
			if (number == 2)
			{
				return new DanteModuleWithSrc(slot, number);
			}
			return new DanteModule(slot, number);
		}
	}
}
