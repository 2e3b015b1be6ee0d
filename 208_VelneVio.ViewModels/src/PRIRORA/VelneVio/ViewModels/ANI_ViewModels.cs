using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.VelneVio.ViewModels
{
    /// <summary>
    /// The client's view model of an ANI22 network audio interface (the "ANI22" classification of this part's driver);
    /// the setup menu's physical devices page (151) pairs it with the remote device it stands for.
    /// </summary>
    [ScopeRegularity(Regularity)]
    [DeviceClassification("ANI22", false)]
    [ScopeNamePrefix("NetIoANI22.")]
    public class ANI22_ViewModel : DanteDeviceViewModel
    {
        /// <summary>One-based, as the device functions' regulars are: Index 0 is regular 1.</summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;
    }

    /// <summary>Builds an ANI22 view model for each device classified "ANI22".</summary>
    [DeviceClassification("ANI22", false)]
    public sealed class ANI22_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new ANI22_ViewModel();
        }
    }

    /// <summary>The client's view model of an ANI4IN network audio interface (the "ANI4IN" classification).</summary>
    [ScopeRegularity(Regularity)]
    [DeviceClassification("ANI4IN", false)]
    [ScopeNamePrefix("NetIoANI4IN.")]
    public class ANI4IN_ViewModel : DanteDeviceViewModel
    {
        /// <summary>One-based, as the device functions' regulars are: Index 0 is regular 1.</summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;
    }

    /// <summary>Builds an ANI4IN view model for each device classified "ANI4IN".</summary>
    [DeviceClassification("ANI4IN", false)]
    public sealed class ANI4IN_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new ANI4IN_ViewModel();
        }
    }
}
