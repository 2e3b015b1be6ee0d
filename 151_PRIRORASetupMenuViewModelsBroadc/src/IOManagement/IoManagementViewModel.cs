/*
 * Groups the remote and logical device view models passed in by its creator with the shared
 * Dante-enabled state, so one container can expose all three to bindings.
 */
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.SystemCapabilities;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.IOManagement
{
    public class IoManagementViewModel : ContainerViewModel
    {
        private readonly RemoteDevicesViewModel _remotes;

        private readonly LogicalDevicesViewModel _logicals;

        public IoManagementViewModel(RemoteDevicesViewModel remotes, LogicalDevicesViewModel logicals)
        {
            _remotes = remotes;
            _logicals = logicals;
        }

        #region Dante Connectivity

        /// <summary>
        /// Returns the shared singleton instead of a per-container object, so every view bound here
        /// sees the same Dante state.
        /// </summary>
        public IsDanteEnabledViewModel IsDanteEnabled
        {
            get { return IsDanteEnabledViewModel.Instance; }
        }

        #endregion

        public RemoteDevicesViewModel Remotes
        {
            get { return _remotes; }
        }

        public LogicalDevicesViewModel Logicals
        {
            get { return _logicals; }
        }
    }
}
