/*
 * Extends the showfile page by gating load, save and template commands on edit mode, template
 * modes and access-control permissions. Edit mode blocks load and save commands, and also template
 * commands unless user templates are being managed. An active template mode blocks saving, and
 * loading templates disables note editing. Permissions are read from the AccessControlClient
 * singleton at construction and again on each level change.
 */
using System;
using PRIRORA.AccessControl;
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.ViewModel;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Showfiles
{
    public class BroadcastShowfilesViewModel : ShowfilesViewModel
    {
        public BroadcastShowfilesViewModel()
        {
            FileBrowser.EditModeEnabledChangeHandler += OnEditModeEnabledChanged;

            FileBrowser.Templates.LoadTemplatesModeActiveChanged += OnTemplatesModeActiveChanged;
            FileBrowser.Templates.ManageTemplatesModeActiveChanged += OnTemplatesModeActiveChanged;

            SubscribeToAccessControl();
        }

        private void OnEditModeEnabledChanged(bool editModeEnabled)
        {
            // Load and save commands are allowed only while edit mode is off.
            LoadSaveButtons.SetAnyCommandsAllowed(!editModeEnabled);

            // For example, entering edit mode while not managing user templates disables template
            // commands. Leaving edit mode, or editing while managing user templates, re-enables
            // them.
            if (editModeEnabled && !FileBrowser.Templates.ManageUserTemplatesModeActive)
            {
                FileBrowser.Templates.SetAnyTemplatesModeCommandsAllowed(false);
                return;
            }

            FileBrowser.Templates.SetAnyTemplatesModeCommandsAllowed(true);
        }

        private void OnTemplatesModeActiveChanged(object sender, EventArgs e)
        {
            // Save commands are allowed only when no template mode is active.
            LoadSaveButtons.SetSaveCommandsAllowed(FileBrowser.Templates.NoTemplatesModeActive);

            // && binds tighter than ||, so editing is disabled when loading system templates, or
            // when loading user templates without managing them.
            bool editDisabled = FileBrowser.Templates.LoadSystemTemplatesModeActive ||
                FileBrowser.Templates.LoadUserTemplatesModeActive && !FileBrowser.Templates.ManageUserTemplatesModeActive;

            Notes.SetEditDisabled(editDisabled);
        }

        private void SubscribeToAccessControl()
        {
            AccessControlClient.TheInstance.AccessControlLevelChanged += UpdateAccessControlledFeatures;
            // Called once immediately so the features reflect the current level without waiting
            // for the first change.
            UpdateAccessControlledFeatures();
        }
        
        private void UpdateAccessControlledFeatures()
        {
            // Managing user templates is authorised only if the TemplateManagerMode feature is
            // allowed.
            FileBrowser.Templates.SetManageUserTemplatesModeAuthorised(AccessControlClient.TheInstance.
                IsFeatureAllowed(AccessControlledFeature.TemplateManagerMode));

            LoadSaveButtons.LoadWithoutExternalRoutesAllowed = AccessControlClient.TheInstance.
                IsFeatureAllowed(AccessControlledFeature.LoadWithoutExternalRoutes);

            LoadSaveButtons.LoadWithOwnershipOverrideAllowed = AccessControlClient.TheInstance.
                IsFeatureAllowed(AccessControlledFeature.LoadWithOwnershipOverride);
        }
    }
}
