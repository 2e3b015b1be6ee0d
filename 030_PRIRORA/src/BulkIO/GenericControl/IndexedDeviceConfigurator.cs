namespace BulkIO.GenericControl
{
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using PRIRORA.BulkIO;
	using PRIRORA.IODevice;
	using PRIRORA.IONet;
	using PRIRORA.UtilsLib.Platform.Composition;
	using PRIRORA.BulkIO.GenericControl;

	/// <summary>
	/// Configures all devices that are connected for a port. Each device index is processed by every controller.
	/// </summary>
	[Export(typeof(IConfiguresImportedControllers))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal class IndexedDeviceConfigurator : InitComponentImporter<IControlsIndexedDevice>, IConfiguresImportedControllers
	{
		/// <summary>
		/// Number of device indices per port
		/// </summary>
		const int DevicesPerPort = 2;

		/// <summary>
		/// Each port is handled in turn; for each of its device indices every imported controller
		/// runs, so with two controllers one port causes four calls in port, index, controller
		/// order.
		/// </summary>
		void IConfiguresImportedControllers.ConfigureImportedControllers(IEnumerable<MainDspCorePrimaryMadiPortDriver> madiPortDrivers)
		{
			foreach (MainDspCorePrimaryMadiPortDriver madiPortDriver in madiPortDrivers)
			{
				DeviceCollection devices = madiPortDriver.DevicesHost.HostedDevices;
				// Device indices run from zero to one below the per-port count.
				for (int deviceIndexOnPort = 0; deviceIndexOnPort < DevicesPerPort; deviceIndexOnPort++)
				{
					foreach (IControlsIndexedDevice controller in Components)
						controller.ProcessDeviceIndexOnPort(madiPortDriver, devices, deviceIndexOnPort);
				}
			}
		}
	}
}
