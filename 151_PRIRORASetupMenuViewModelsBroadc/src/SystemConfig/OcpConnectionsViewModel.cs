using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    /// <summary>
    /// The OCP connections panel of the broadcast console's network page (NetworkConfigViewModel makes it beside the
    /// OCP adapter selectors).
    /// </summary>
    public class OcpConnectionsViewModel : ContainerViewModel
    {
    }
}
