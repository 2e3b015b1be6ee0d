using PRIRORA.AccessControl;
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.Routing.ViewModels;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Routing
{
    /// <summary>
    /// Patch routing page for broadcast setup, adding the last-import file details and gating load,
    /// save and file edits on the Import permission.
    /// </summary>
    public class BroadcastPatchRoutingViewModel : PatchRoutingViewModel
    {
        private const string FeatureName = "Access Control";
        private readonly LastImportFilesInformationViewModel _lastImportInfo;

        public BroadcastPatchRoutingViewModel()
        {
            // Add in our extra View Models
            AddChildren(_lastImportInfo = new LastImportFilesInformationViewModel());

            // Permissions
            AccessControlClient.TheInstance.AccessControlLevelChanged += UpdateImportPermissions;
            // Applies the current permission level straight away, since the event only fires on
            // later changes.
            UpdateImportPermissions();
        }

        /// <summary>
        /// Load, save and file editing are all inhibited together whenever patch routing is not allowed,
        /// and re-enabled together when it is.
        /// </summary>
        private void UpdateImportPermissions()
        {
            bool isAllowed =
                AccessControlClient.TheInstance.IsFeatureAllowed(AccessControlledFeature.PatchRouting);

            LoadSaveButtons.LoadInhibited = !isAllowed;
            LoadSaveButtons.SaveInhibited = !isAllowed;
            // The token is keyed by the feature name, so the same name must be used to set and
            // clear the inhibit.
            FileBrowser.SetEditInhibitorToken(FeatureName, !isAllowed);
        }

        public LastImportFilesInformationViewModel LastImportInfo
        {
            get { return _lastImportInfo; }
        }
    }
}
