using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.GenericDanteDevice.ViewModels
{
    /// <summary>
    /// The client's view model of a Dante device that no other driver claims (GenericDanteDeviceDriver's "Generic"
    /// classification); the setup menu's physical devices page (151) pairs it with the remote device it stands for.
    /// </summary>
    [ScopeRegularity(Regularity)]
    [DeviceClassification("Generic", false)]
    [ScopeNamePrefix("NetIoGeneric.")]
    public class GenericDanteDeviceViewModel : DanteDeviceViewModel
    {
        /// <summary>One-based, as the device functions' regulars are: Index 0 is regular 1.</summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;
    }

    /// <summary>Builds a generic device view model for each device classified "Generic".</summary>
    [DeviceClassification("Generic", false)]
    public sealed class GenericDanteDeviceClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new GenericDanteDeviceViewModel();
        }
    }
}
