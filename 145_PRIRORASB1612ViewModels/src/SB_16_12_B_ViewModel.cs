using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Device "SB 16.12 B" viewmodel: the SB 16.12 of the other model id, which its driver (144) classifies apart
    /// from model A (the setup menu's physical devices page, 151, pairs it with its remote device).
    /// </summary>
    [DeviceClassification("SB 16.12 B", false)]
    [ScopeNamePrefix("NetIoSB1612B.")]
    [ScopeRegularity(Regularity)]
    public class SB_16_12_B_ViewModel : DanteDeviceViewModel
    {
        /// <summary>One-based, as the device functions' regulars are: Index 0 is regular 1.</summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;
    }

    /// <summary>
    /// Device "SB 16.12 B" classification handler for viewmodels.
    /// </summary>
    [DeviceClassification("SB 16.12 B", false)]
    public sealed class SB_16_12_B_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel() => new SB_16_12_B_ViewModel();
    }
}
