/*
 * Registers an A16.D16 driver factory, built with a new classification, in the global registry.
 */
namespace PRIRORA.A16_D16.Driver
{
	using DraneNo.IODevice.Construction;

	public static class DriverComposer
	{
		public static void ComposeDriver()
		{
			GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new DeviceDriver.Factory(new DeviceClassification()));
		}
	}
}
