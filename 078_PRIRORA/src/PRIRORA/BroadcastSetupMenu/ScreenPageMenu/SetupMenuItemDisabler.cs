using System.Collections.Generic;
using PRIRORA.AccessControl;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast;
using PRIRORA.RalneRen.Platform;
using SettingsViewer = PRIRORA.RalneRen.Platform.SettingsViewer;
using AccessControlArgs = PRIRORA.NetworkTypes.AccessControlArgs;

namespace PRIRORA.BroadcastSetupMenu.ScreenPageMenu
{

    /// <summary>
    /// Responsible for disabling and enabling setup menu items based on the state of the Assigner. The menu items  
    /// are disabled based on connectivity mode, connection active  
    /// </summary>
    internal class SetupMenuItemDisabler
    {

        #region Private Attributes
        /// <summary>
        /// Adding an item to the setup level enables that page, and removing it disables the page.
        /// </summary>
        private readonly SetupMenuScreenPageMenuSetup m_menuSetup;

        /// <summary>
        /// Both fields start at their defaults, and the handlers act only on a change. If the first
        /// reported value matches the default, for example a connection reported as inactive, no
        /// update runs.
        /// </summary>
        private ConnectivityMode m_curConnectivityMode;
        private bool m_connectionActive;

        // list of items that should be disabled based on disconnected Assigner
        private readonly List<ScreenPageMenuSetupItem> m_setupMenuDisallowedNoConnection = new List<ScreenPageMenuSetupItem>
        {
            ScreenPageMenuSetupItem.Setup_Profile,
            ScreenPageMenuSetupItem.Setup_SwapSpm,
            ScreenPageMenuSetupItem.Setup_ConfigureSpm,
            ScreenPageMenuSetupItem.Setup_Banks,
            ScreenPageMenuSetupItem.Setup_Accessories,
            ScreenPageMenuSetupItem.Setup_LineUpGenerator,
            ScreenPageMenuSetupItem.Setup_ChannelStrip,
            ScreenPageMenuSetupItem.Setup_LoudnessSettings,
            ScreenPageMenuSetupItem.Setup_IOPanelSettings,
            ScreenPageMenuSetupItem.Setup_DefineSpeakerLayouts,
            ScreenPageMenuSetupItem.Setup_ExportSessionFile,
            ScreenPageMenuSetupItem.Setup_CopySettings,
            ScreenPageMenuSetupItem.Setup_ReplaceAssignment
        };

        // list of items that should be disabled based on Assigner being set to remote mode
        private readonly List<ScreenPageMenuSetupItem> m_setupMenuDisallowedRemote = new List<ScreenPageMenuSetupItem>
        {
            ScreenPageMenuSetupItem.Setup_CopySettings,
            ScreenPageMenuSetupItem.Setup_ReplaceAssignment,
            ScreenPageMenuSetupItem.Setup_Profile
        };
        #endregion


        public SetupMenuItemDisabler(SetupMenuScreenPageMenuSetup menuSetup)
        {
            m_menuSetup = menuSetup;

            SettingsViewer.ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.ValueChanged += OnActiveConnectionChanged;
            SettingsViewer.ConnectivityModeSettingViewer.TheSettingsViewer.CurrentMode.ValueChanged += CurrentModeOnValueChanged;

            AccessControlClient.TheInstance.AccessControlLevelChanged += OnAccessControlLevelChanged;
        }

        /// <summary>
        /// Each feature maps to one page. The page is added when the feature is allowed and removed
        /// when it is not. Setup_SwapSpm is also changed by the connection rules, so whichever
        /// update runs last decides its state.
        /// </summary>
        private void OnAccessControlLevelChanged()
        {
            void SetEnabledStateOfMenuItem(AccessControlArgs.AccessControlledFeature feature,
                ScreenPageMenuSetupItem menuItem)
            {
                if (AccessControlClient.TheInstance.IsFeatureAllowed(feature))
                {
                    m_menuSetup.AddSetupLevelItems(new[] { menuItem });
                }
                else
                {
                    m_menuSetup.RemoveSetupLevelItems(new[] { menuItem });
                }

            }

            SetEnabledStateOfMenuItem(AccessControlArgs.AccessControlledFeature.OutputConfigure,
                ScreenPageMenuSetupItem.Setup_OutputConfiguration);

            SetEnabledStateOfMenuItem(AccessControlArgs.AccessControlledFeature.AssignmentSwap,
                ScreenPageMenuSetupItem.Setup_SwapSpm);

            SetEnabledStateOfMenuItem(AccessControlArgs.AccessControlledFeature.ExportLoadSetup,
                ScreenPageMenuSetupItem.Setup_LoadSessionFile);
        }

        #region Functions
        /// <summary>Triggers the necessary updates to update the disabled state of the menu items.</summary>
        public void UpdateDisabledItems()
        {
            // This reapplies only the access-rights rules. Connection and mode rules run only when
            // their settings change.
            OnAccessControlLevelChanged();
        }
        #endregion

        #region Private Methods
        private void CurrentModeOnValueChanged(object sender, System.EventArgs eventArgs)
        {
            ConnectivityMode curConnectivityMode = SettingsViewer.ConnectivityModeSettingViewer.TheSettingsViewer.CurrentMode.GetValue();
            if (curConnectivityMode != m_curConnectivityMode)
            {
                m_curConnectivityMode = curConnectivityMode;
                ConnectionModeUpdate();
            }
        }

        private void OnActiveConnectionChanged(object sender, System.EventArgs e)
        {
            bool connectionActive = SettingsViewer.ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.GetBoolValue();
            if (m_connectionActive != connectionActive)
            {
                m_connectionActive = connectionActive;
                ConnectionActiveUpdate();

                // when the connection was lost, then need to switch to the default view
                if (!m_connectionActive)
                {
                    m_menuSetup.SetCurrentSetupItem(ScreenPageMenuSetupItem.Setup);
                    m_menuSetup.SetCurrentSetupOptionsItem(ScreenPageMenuSetupOptionsItem.OverviewScreen);
                }
            }
        }

        /// <summary>
        /// This rule also looks at connection state. Local mode with an active connection adds back
        /// Setup_CopySettings, Setup_ReplaceAssignment and Setup_Profile, and otherwise they are removed.
        /// </summary>
        private void ConnectionModeUpdate()
        {
            if (m_curConnectivityMode == ConnectivityMode.Local && m_connectionActive)
            {
                m_menuSetup.AddSetupLevelItems(m_setupMenuDisallowedRemote);
            }
            else
            {
                m_menuSetup.RemoveSetupLevelItems(m_setupMenuDisallowedRemote);

            }

        }

        /// <summary>
        /// Losing the connection removes every page in the list. Regaining it adds a page back
        /// unless it is also barred in remote mode while the mode is not Local. For example, in
        /// remote mode Setup_Banks returns but Setup_Profile stays removed.
        /// </summary>
        private void ConnectionActiveUpdate()
        {
            foreach (ScreenPageMenuSetupItem setupMenuItem in m_setupMenuDisallowedNoConnection)
            {
                if (m_connectionActive)
                {
                    // if connection just turned on && we are not connected remotely -> apply disallowd Items based on ConnectionMode
                    if (m_curConnectivityMode == ConnectivityMode.Local || !m_setupMenuDisallowedRemote.Contains(setupMenuItem))
                    {
                        m_menuSetup.AddSetupLevelItems(new[] { setupMenuItem });
                    }
                }
                else
                {
                    m_menuSetup.RemoveSetupLevelItems(new[] { setupMenuItem });
                }
            }
        }
        #endregion
    }
}
