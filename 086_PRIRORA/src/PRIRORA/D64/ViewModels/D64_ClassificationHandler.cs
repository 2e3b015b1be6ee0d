/*
 * Handles the "D64" device classification by overriding the base factory so that every call builds
 * a fresh D64_ViewModel.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.D64.ViewModels
{
	[DeviceClassification("D64", false)]
	public sealed class D64_ClassificationHandler : DanteDeviceClassificationsHandler
	{
		protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
		{
			return new D64_ViewModel();
		}
	}
}
