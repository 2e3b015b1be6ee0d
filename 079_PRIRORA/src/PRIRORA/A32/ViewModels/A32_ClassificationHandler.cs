using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.A32.ViewModels
{
    /// <summary>
    ///     This class provides the A32 aspects that the <see cref="DanteDeviceViewModelFactory"/> uses to select the
    ///     implementation of a <see cref="DanteDeviceViewModel"/> for an A32 console.
    /// </summary>
    [DeviceClassification("A32")]
    public sealed class A32_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        /// <inheritdoc />
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // Each call builds a new A32_ViewModel, so every A32 device the factory classifies
            // gets its own view model and child components.
            return new A32_ViewModel();
        }
    }
}
