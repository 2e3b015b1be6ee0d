using System;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.AccessControl
{
    /// <summary>
    /// Provides access to feature enablement information.
    /// </summary>
    public sealed class AccessControlClient : PRIRORA.UIFramework.ViewModel, IMakesInitialAssignments
    {
        #region ACMonitor Client

        /// <summary>
        /// Null until a level arrives and again after invalid input, and IsFeatureAllowed treats
        /// null as allowing every feature.
        /// </summary>
        private AccessControlLevelValues activeAccessLevel;

        private bool isTemplateManagerModeAllowed;
        private bool isRoutingPhysicalViewAllowed;
        private bool isRoutingAccessAllowed;
        private bool isLoadWithoutExternalRoutesAllowed;
        private bool isLoadPatchRoutingAllowed;
        private bool isSystemTimeAllowed;
        private bool isOptionsNetworkIpSetupAllowed;
        private bool isConsoleConfigurationAllowed;
        private bool isConfigLoadExportAllowed;
        private bool isIoManagementAllowed;
        private bool isIoSetupAllowed;
        private bool isOptionsPaAllowed;
        private bool isServicePagesAllowed;
        private bool isEventManagerAllowed;
        private bool isMeterBridgeConfigAllowed;
        private bool isMonitorSetupAllowed;
        private bool isDormantSurfaceModeConfigAllowed;
        private bool isHcCardConfigAllowed;
        private bool isDanteDomainManagerConfigAllowed;
        private bool isRemoteWithoutDiscoverySettingsAllowed;
        private bool isPowerOfAllowed;
        private bool isSystemModelIdAllowed;
        private bool isSystemSampleRateAllowed;

        #region Public Properties
        #region Feature Enablement - Flags
        public bool IsTemplateManagerModeAllowed
        {
            get => isTemplateManagerModeAllowed;
            set => SetAllowedFlag(ref isTemplateManagerModeAllowed, value, "IsTemplateManagerModeAllowed");
        }

        public bool IsRoutingPhysicalViewAllowed
        {
            get => isRoutingPhysicalViewAllowed;
            set => SetAllowedFlag(ref isRoutingPhysicalViewAllowed, value, "IsRoutingPhysicalViewAllowed");
        }

        public bool IsRoutingAccessAllowed
        {
            get => isRoutingAccessAllowed;
            set => SetAllowedFlag(ref isRoutingAccessAllowed, value, "IsRoutingAccessAllowed");
        }

        public bool IsLoadWithoutExternalRoutesAllowed
        {
            get => isLoadWithoutExternalRoutesAllowed;
            set => SetAllowedFlag(ref isLoadWithoutExternalRoutesAllowed, value, "IsLoadWithoutExternalRoutesAllowed");
        }
        
        public bool IsLoadPatchRoutingAllowed
        {
            get => isLoadPatchRoutingAllowed;
            set => SetAllowedFlag(ref isLoadPatchRoutingAllowed, value, "IsLoadPatchRoutingAllowed");
        }

        public bool IsSystemTimeAllowed
        {
            get => isSystemTimeAllowed;
            set => SetAllowedFlag(ref isSystemTimeAllowed, value, "IsSystemTimeAllowed");
        }

        public bool IsOptionsNetworkIpSetupAllowed
        {
            get => isOptionsNetworkIpSetupAllowed;
            set => SetAllowedFlag(ref isOptionsNetworkIpSetupAllowed, value, "IsOptionsNetworkIpSetupAllowed");
        }

        public bool IsConsoleConfigurationAllowed
        {
            get => isConsoleConfigurationAllowed;
            set => SetAllowedFlag(ref isConsoleConfigurationAllowed, value, "IsConsoleConfigurationAllowed");
        }

        public bool IsConfigLoadExportAllowed
        {
            get => isConfigLoadExportAllowed;
            set => SetAllowedFlag(ref isConfigLoadExportAllowed, value, "IsConfigLoadExportAllowed");
        }

        public bool IsIoManagementAllowed
        {
            get => isIoManagementAllowed;
            set => SetAllowedFlag(ref isIoManagementAllowed, value, "IsIoManagementAllowed");
        }
        
        public bool IsIoSetupAllowed
        {
            get => isIoSetupAllowed;
            set => SetAllowedFlag(ref isIoSetupAllowed, value, "IsIoSetupAllowed");
        }

        public bool IsOptionsPaAllowed
        {
            get => isOptionsPaAllowed;
            set => SetAllowedFlag(ref isOptionsPaAllowed, value, "IsOptionsPaAllowed");
        }

        public bool IsServicePagesAllowed
        {
            get => isServicePagesAllowed;
            set => SetAllowedFlag(ref isServicePagesAllowed, value, "IsServicePagesAllowed");
        }

        public bool IsEventManagerAllowed
        {
            get => isEventManagerAllowed;
            set => SetAllowedFlag(ref isEventManagerAllowed, value, "IsEventManagerAllowed");
        }

        public bool IsMeterBridgeConfigAllowed
        {
            get => isMeterBridgeConfigAllowed;
            set => SetAllowedFlag(ref isMeterBridgeConfigAllowed, value, "IsMeterBridgeConfigAllowed");
        }

        public bool IsMonitorSetupAllowed
        {
            get => isMonitorSetupAllowed;
            set => SetAllowedFlag(ref isMonitorSetupAllowed, value, "IsMonitorSetupAllowed");
        }

        public bool IsDormantSurfaceModeConfigAllowed
        {
            get => isDormantSurfaceModeConfigAllowed;
            set => SetAllowedFlag(ref isDormantSurfaceModeConfigAllowed, value, "IsDormantSurfaceModeConfigAllowed");
        }

        public bool IsHcCardConfigAllowed
        {
            get => isHcCardConfigAllowed;
            set => SetAllowedFlag(ref isHcCardConfigAllowed, value, "IsHcCardConfigAllowed");
        }

        public bool IsDanteDomainManagerConfigAllowed
        {
            get => isDanteDomainManagerConfigAllowed;
            set => SetAllowedFlag(ref isDanteDomainManagerConfigAllowed, value, "IsDanteDomainManagerConfigAllowed");
        }

        public bool IsRemoteWithoutDiscoverySettingsAllowed
        {
            get => isRemoteWithoutDiscoverySettingsAllowed;
            set => SetAllowedFlag(ref isRemoteWithoutDiscoverySettingsAllowed, value, "IsRemoteWithoutDiscoverySettingsAllowed");
        }

        public bool IsPowerOfAllowed
        {
            get => isPowerOfAllowed;
            set => SetAllowedFlag(ref isPowerOfAllowed, value, "IsPowerOfAllowed");
        }
        
        public bool IsSystemModelIdAllowed
        {
            get => isSystemModelIdAllowed;
            set => SetAllowedFlag(ref isSystemModelIdAllowed, value, "IsSystemModelIdAllowed");
        }

        public bool IsSystemSampleRateAllowed
        {
            get => isSystemSampleRateAllowed;
            set => SetAllowedFlag(ref isSystemSampleRateAllowed, value, "IsSystemSampleRateAllowed");
        }

        #endregion
        #endregion

        /// <summary>
        /// This is the only instance, created by the static constructor. The private constructor
        /// stops any other from being made.
        /// </summary>
        public static AccessControlClient TheInstance { get; }

        static AccessControlClient()
        {
            TheInstance = new AccessControlClient();
        }

        private AccessControlClient()
        {
        }

        /// <summary>
        /// Stores a flag value and raises the property change notification when it differs.
        /// </summary>
        private void SetAllowedFlag(ref bool field, bool value, string propertyName)
        {
            // UpdateAllowedFeatures assigns every flag on each level change. This check means only
            // the flags whose value actually changed raise a notification.
            if (value == field)
            {
                return;
            }

            field = value;
            // The name passed in must match the property name exactly, or bindings to that
            // property will not refresh.
            OnPropertyChanged(propertyName);
        }

        public void MakeInitialAssignments()
        {
            Singleton<GroupManager>.Instance.Assign(AssignerConfig.AccessControlClientGroup.TopLevelControlGroupId, AssignerConfig.AccessControlClientGroup.TopLevelFunctionGroupId);
        }

        /// <summary>
        /// Tells subscribers when the user's access levels change.
        /// </summary>
        public event Action AccessControlLevelChanged;

        /// <summary>
        /// Each call builds a new subscription control and attaches the handlers again, so calling
        /// Load more than once gives duplicate notifications.
        /// </summary>
        public override void Load()
        {
            base.Load();
            SubscribeToAccessLevel();
        }

        private void SubscribeToAccessLevel()
        {
            // The control is held only in this local. The handlers attached below are the sole
            // link from it back to this client.
            AutoEventAssignerControl subscriptionControl = new AutoEventAssignerControl("AccessControlClient.CurrentAccessLevel", AssignerRegularity.Global, 0, 0);
            subscriptionControl.DisplayChanged += OnAccessLevelDisplayChanged;
            subscriptionControl.PrepareChanged += OnAccessLevelPrepareChanged;
        }

        /// <summary>
        ///  Handles the incoming Prepare notification, which tells if the
        ///  subscribed Value has become valid or not. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAccessLevelPrepareChanged(object sender, PrepareEventArgs e)
        {
            // Only an invalid input clears the level. Any other validity keeps the previous level,
            // but the flags are still recomputed and the event still fires.
            if (e.InputValid == InputValidity.InputInvalid)
            {
                activeAccessLevel = null;
            }

            NotifyAccessLevelChanged();
        }

        /// <summary>
        /// Indicates whether the desired feature is allowed. A null Access Value means the user is 
        /// not logged in and only has the default access level.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public bool IsFeatureAllowed(AccessControlledFeature feature)
        {
            // Null gives true for every feature. For example, before any level is received,
            // IsServicePagesAllowed evaluates to true.
            return activeAccessLevel == null || activeAccessLevel.IsFeatureEnabled(feature);
        }
        /// <summary>
        /// Updates all exposed IsFeatureAllowed flags.
        /// </summary>
        public void UpdateAllowedFeatures()
        {
            // Every flag property must be assigned here, or it keeps its old value after a level
            // change. Some property names differ from their feature names:
            // IsLoadPatchRoutingAllowed reads PatchRouting and IsPowerOfAllowed reads PowerOff.
            IsTemplateManagerModeAllowed = IsFeatureAllowed(AccessControlledFeature.TemplateManagerMode);
            IsRoutingPhysicalViewAllowed = IsFeatureAllowed(AccessControlledFeature.RoutingPhysicalView);
            IsRoutingAccessAllowed = IsFeatureAllowed(AccessControlledFeature.RoutingAccess);
            IsLoadPatchRoutingAllowed = IsFeatureAllowed(AccessControlledFeature.PatchRouting);
            IsLoadWithoutExternalRoutesAllowed = IsFeatureAllowed(AccessControlledFeature.LoadWithoutExternalRoutes);
            IsSystemTimeAllowed = IsFeatureAllowed(AccessControlledFeature.SystemTime);
            IsOptionsNetworkIpSetupAllowed = IsFeatureAllowed(AccessControlledFeature.OptionsNetworkIpSetup);
            IsRemoteWithoutDiscoverySettingsAllowed = IsFeatureAllowed(AccessControlledFeature.RemoteWithoutDiscoverySettings);
            IsConsoleConfigurationAllowed = IsFeatureAllowed(AccessControlledFeature.ConsoleConfiguration);
            IsIoManagementAllowed = IsFeatureAllowed(AccessControlledFeature.IoManagement);
            IsIoSetupAllowed = IsFeatureAllowed(AccessControlledFeature.IoSetup);
            IsConfigLoadExportAllowed = IsFeatureAllowed(AccessControlledFeature.ConfigLoadExport);
            IsOptionsPaAllowed = IsFeatureAllowed(AccessControlledFeature.OptionsPa);
            IsServicePagesAllowed = IsFeatureAllowed(AccessControlledFeature.ServicePages);
            IsEventManagerAllowed = IsFeatureAllowed(AccessControlledFeature.EventManager);
            IsMeterBridgeConfigAllowed= IsFeatureAllowed(AccessControlledFeature.MeterBridgeConfig);
            IsMonitorSetupAllowed = IsFeatureAllowed(AccessControlledFeature.MonitorSetup);
            IsDormantSurfaceModeConfigAllowed = IsFeatureAllowed(AccessControlledFeature.OptionsDormantSurfaceModeConfig);
            IsDanteDomainManagerConfigAllowed = IsFeatureAllowed(AccessControlledFeature.OptionsDanteDomainManagerConfig);
            IsPowerOfAllowed = IsFeatureAllowed(AccessControlledFeature.PowerOff);
            IsHcCardConfigAllowed = IsFeatureAllowed(AccessControlledFeature.OptionsHcCardConfig);
            IsSystemModelIdAllowed= IsFeatureAllowed(AccessControlledFeature.SystemModelId);
            IsSystemSampleRateAllowed = IsFeatureAllowed(AccessControlledFeature.SystemSampleRate);
        }

        /// <summary>
        /// Sets the console access level and notifies that a change has occurred.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAccessLevelDisplayChanged(object sender, ValueEventArgs e)
        {
            // Argument types other than this one are ignored, with no flag update and no event. A
            // null level inside the args is stored as-is, which allows every feature.
            if (e is ActiveAccessControlLevelEventArgs args)
            {
                activeAccessLevel = args.ActiveAccessControlLevel;
                NotifyAccessLevelChanged();
            }
        }

        /// <summary>
        /// Updates allowed flags and fires the changed event.
        /// </summary>
        private void NotifyAccessLevelChanged()
        {
            // The flags are refreshed before the event fires, so subscribers that read them inside
            // the handler see the new level.
            UpdateAllowedFeatures();

            AccessControlLevelChanged?.Invoke();
        }

        #endregion
    }
}
