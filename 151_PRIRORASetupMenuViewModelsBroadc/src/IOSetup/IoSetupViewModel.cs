/*
 * Groups the I/O setup view models. It builds the physical device configuration from the remote
 * devices and registers it as a child, and it exposes it next to the quick control labels, which
 * are only stored and returned as given.
 */
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.SetupMenu.ViewModels.Broadcast.IOSetup.PhysicalDevicesConfiguration;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.IOSetup
{
    public class IoSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly PhysicalDevicesConfigurationViewModel _physicalConfigurationViewModel;

        private readonly QuickControlLabelsViewModel quickControlLabels;

        public IoSetupViewModel(RemoteDevicesViewModel remoteDevices, QuickControlLabelsViewModel quickControlLabels)
        {
            this.quickControlLabels = quickControlLabels;

            // The assignment inside the call keeps the field and the registered child as the same
            // instance.
            AddChildren(_physicalConfigurationViewModel = new PhysicalDevicesConfigurationViewModel(remoteDevices));
        }

        public PhysicalDevicesConfigurationViewModel PhysicalDevicesConfigurationViewModel
        {
            get { return _physicalConfigurationViewModel; }
        }

        public QuickControlLabelsViewModel QuickControlLabels
        {
            get { return this.quickControlLabels; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Passes the scope on unextended, so children resolve under the caller's prefix.
            LoadAllScopedChildren(assignerScope);
        }
    }
}
