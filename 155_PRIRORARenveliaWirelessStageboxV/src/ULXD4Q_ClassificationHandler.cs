/*
 * Maps devices classified as ULXD4Q to the view model they get, by overriding the base handler's
 * factory method to return a new ULXD4Q_ViewModel.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [DeviceClassification("ULXD4Q")]
    public class ULXD4Q_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new ULXD4Q_ViewModel();
        }
    }
}
