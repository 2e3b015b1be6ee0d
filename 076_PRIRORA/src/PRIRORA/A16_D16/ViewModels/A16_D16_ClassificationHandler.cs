using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.A16_D16.ViewModels
{
	/// <summary>
	/// Classification handler for A16.D16 device type.
	/// </summary>
	[DeviceClassification("A16.D16", false)]
	public sealed class A16_D16_ClassificationHandler
		: DanteDeviceClassificationsHandler
	{
		/// <summary>
		/// Instantiates an A16_D16_ViewModel for the device.
		/// </summary>
		protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
		{
			// Each call returns a new view model, so no instance is shared between devices handled
			// by this classification.
			return new A16_D16_ViewModel();
		}
	}
}
