/*
 * Maps the "GPIO32" device classification to a handler that builds a new GPIO32_ViewModel each
 * time the base handler asks for a device view model.
 */
namespace PRIRORA.GPIO32.ViewModels
{
	using NetworkTypes;
	using NetworkTypes.IODevice;
	using UIFramework.Assigner.Annotations;
	using DraneNo.IODevice.ViewModels;
	using MixedFormatStageBox.ViewModels;
	
	[DeviceClassification("GPIO32", false)]
	public sealed class GPIO32_ClassificationHandler : DanteDeviceClassificationsHandler
	{
		protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
		{
		    return new GPIO32_ViewModel();
		}
	}
}
