using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Device "SB 16.12 A" classification handler for viewmodels.
    /// </summary>
    [DeviceClassification("SB 16.12", false)]
    public sealed class SB_16_12_A_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        /// <summary>
        /// Each call builds a fresh device view model; nothing is cached here.
        /// </summary>
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel() => new SB_16_12_A_ViewModel();
    }
}
