using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Routing
{
    /// <summary>
    /// The system routing page of the routing screen, beside the patch routing page (RoutingViewModel shows one of the
    /// two).
    /// </summary>
    public class SystemRoutingViewModel : ContainerViewModel
    {
    }
}
