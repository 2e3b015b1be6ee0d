/*
 * Builds every group definition in one pass: it creates each group builder in a fixed order and
 * calls BuildGroups on it, then has the group selection classes make their initial selections.
 * Some builders are given control locations. Connectivity and monitor setup get the small screen,
 * and main monitor gets main screens 1 and 2.
 */
namespace BroadcastFrontPanel
{
    using PRIRORA.NetworkTypes;

    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerLib;
    using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
    using PRIRORA.UIConfig;
    using PRIRORA.Utils;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Holds no state; ListDomain is its only member.
    /// </summary>
    public static class CommandService
    {
        /// <summary>
        /// Each builder is a new instance that is used only for its BuildGroups call and then
        /// dropped. Nothing it returns or holds is stored here.
        /// </summary>
        public static void ListDomain()
        {
            (new GroupSharedFunctions()).BuildGroups();
            (new PRIRORA.Effects.AssignerConfig.GroupBuilders.EffectsGroupSharedFunctions()).BuildGroups();
            (new FunctionPanelGroupSharedFunctions()).BuildGroups();
            (new PRIRORA.FrontPanel.Shared.AssignerConfig.ScreenStripFunctionPanelLabelAdaptors()).BuildGroups();
            (new StripGroups()).BuildGroups();
            (new StripFunctionPanelFunctionsGroups()).BuildGroups();
            (new BayFunctionPanelFunctionsGroups()).BuildGroups();
            (new FxFunctionPanelFunctionsGroups()).BuildGroups();
            (new BayParamFunctionGroups()).BuildGroups();
            (new TileGroups()).BuildGroups();
            (new BayGroups()).BuildGroups();
            (new ConsoleConfigurationGroups()).BuildGroups();
            (new PRIRORA.AccessControl.AssignerConfig.AccessControlClientGroup()).BuildGroups();
            (new LayerManagerGroups()).BuildGroups();
            (new BankSelectorPopupGroups()).BuildGroups();
            (new SelectChannelViewGroup()).BuildGroups();
            (new UserKeyGroups()).BuildGroups();
            (new BusNavigationGroups()).BuildGroups();
            (new AutomationScreenGroups()).BuildGroups();
            (new OverviewGroups()).BuildGroups();
            (new ContextGroups()).BuildGroups();
            (new IoSetupGroups()).BuildGroups();
            (new PRIRORA.Effects.AssignerConfig.GroupBuilders.EffectsParamsGroups()).BuildGroups();
            (new PRIRORA.Effects.AssignerConfig.GroupBuilders.EffectsGroups()).BuildGroups();
            (new ConnectivityGroups(AssignerControlLocation.SmallScreen)).BuildGroups();
            (new PRIRORA.QuickControlLabels.AssignerConfig.QuickControlLabelGroups()).BuildGroups();
            (new EventManagementGroups()).BuildGroups();
            (new PathLiveSetupGroups()).BuildGroups();
            (new StudioMonitorGroups()).BuildGroups();
            (new MonitorSetupGroups(new[] { AssignerControlLocation.SmallScreen })).BuildGroups();
            (new MainMonitorGroups(new[] { AssignerControlLocation.MainScreen1, AssignerControlLocation.MainScreen2 })).BuildGroups();
            (new SelectionFunctionCombining()).BuildGroups();
            (new SnmpObjectGroups()).BuildGroups();
            // These calls come after every builder above has run, so the initial selections are
            // made once all the groups from this method exist. The generic enum selection
            // collection is handled straight after.
            GroupSelectionFunction.MakeInitialSelections();
            PRIRORA.AssignerGroups.GenericFunction.GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
        }
    }
}
