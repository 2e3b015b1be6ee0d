/*
 * Maps devices classified as AD4D to the view model they get, by overriding the base handler's
 * factory method to return a new AD4D_ViewModel.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [DeviceClassification("AD4D")]
    public class AD4D_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new AD4D_ViewModel();
        }
    }
}
