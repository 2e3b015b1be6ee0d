/*
 * Maps devices classified as AD4Q to the view model they get, by overriding the base handler's
 * factory method to return a new AD4Q_ViewModel.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [DeviceClassification("AD4Q")]
    public class AD4Q_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new AD4Q_ViewModel();
        }
    }
}
