using System;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.FrontPanel.Shared
{
    /// <summary>
    /// The surface id of the console this program serves, as the network connection manager keeps it; handed to
    /// the assigner control view models (AssignerControlViewModel.SetSurfaceIdProvider) by each front panel program.
    /// </summary>
    public class SurfaceIdProvider : IProvidesSurfaceId
    {
        public SurfaceIdProvider()
        {
            NetworkConnectionManager.Instance.SurfaceIdChanged += (sender, e) => SurfaceIdChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SurfaceIdChanged;

        public SurfaceId? GetSurfaceId()
        {
            return NetworkConnectionManager.Instance.GetSurfaceId();
        }
    }
}
