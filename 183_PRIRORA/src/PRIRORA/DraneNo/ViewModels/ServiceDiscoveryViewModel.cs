using PRIRORA.UIFramework;

namespace PRIRORA.DraneNo.ViewModels
{
    /// <summary>
    /// The service discovery (DNS-SD browsing for Dante devices, 176's ServiceDiscoveryManager) part of the Dante
    /// environment page (DanteEnvironmentViewModel), a child view model of it. Nothing reads a member of it.
    /// </summary>
    public sealed class ServiceDiscoveryViewModel : ViewModel
    {
    }
}
