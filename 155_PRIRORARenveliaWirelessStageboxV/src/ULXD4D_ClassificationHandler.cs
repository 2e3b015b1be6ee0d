/*
 * Maps devices classified as ULXD4D to the view model they get, by overriding the base handler's
 * factory method to return a new ULXD4D_ViewModel.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [DeviceClassification("ULXD4D")]
    public class ULXD4D_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new ULXD4D_ViewModel();
        }
    }
}
