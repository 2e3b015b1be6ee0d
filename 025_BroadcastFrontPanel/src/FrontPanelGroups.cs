using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;
using PRIRORA.FrontPanel.Shared.AssignerConfig;
using PRIRORA.UtilsLib;
using PRIRORA.QuickControlLabels.AssignerConfig;
using PRIRORA.AccessControl.AssignerConfig;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace BroadcastFrontPanel
{
    /// <summary>
    /// Builds every control and function group in one fixed order, then applies the initial
    /// selections; group construction must finish before any selection is made.
    /// </summary>
    public static class FrontPanelGroups
    {
        // NOTE: WE CANNOT CREATE CONDITIONAL GROUPS!
        public static void UncheckDockingPane()
        {
            // TSA-27350 New groups which consume base screen logic. General Vr build.
            new GroupSharedFunctions().BuildGroups();
            // Effects and function panel shared groups are built straight after the base shared
            // functions, before any strip, bay or screen groups that use them.
            new EffectsGroupSharedFunctions().BuildGroups();
            new FunctionPanelGroupSharedFunctions().BuildGroups();

            // TSA-29540 Generate the function panel label functions from the main GUI versions
            new ScreenStripFunctionPanelLabelAdaptors().BuildGroups();

            // Generate groups and regulars one screen channel strip at a time (i.e. don't generate one
            // of this type of construct n times at once or we will strain the BURIEs memory limits
            new StripGroups().BuildGroups();
            // TSA-29165: Generate the meter meter slots and selected Strip functions
            new StripFunctionPanelFunctionsGroups().BuildGroups();

            /* TSA-29500: Generate Bay Sections - one at a time (overlapping generation can kill processor
            memory allocation if generated concurrently). Take care changing the order of those under this
            heading . There are some dependencies and we have been frankly lucky that we haven't run out of
            memory (in the BURIE) before. */
            new BayFunctionPanelFunctionsGroups().BuildGroups();
            // Keep the bay, FX and bay parameter builders in this sequence; the heading comment
            // above says later builders depend on earlier ones and that overlapping generation
            // strains memory.
            new FxFunctionPanelFunctionsGroups().BuildGroups();
            new BayParamFunctionGroups().BuildGroups();

            // note, order of generation matters
            new TileGroups().BuildGroups();
            // Bay groups are built after tile groups, as the note above requires.
            new BayGroups().BuildGroups();
            /****************************************************/

            new ConsoleConfigurationGroups().BuildGroups();

            // used to be SelectSelectionAccessControlCheckboxGroup
            new AccessControlClientGroup().BuildGroups();

            // Layer manager groups are built before the bank selector popup and the channel view
            // selection groups.
            new LayerManagerGroups().BuildGroups();

            // NOTE: Call BEFORE SelectionGroups to avoid group lost bug
            new BankSelectorPopupGroups().BuildGroups();

            // Built after the bank selector popup groups, which the note above says must come
            // before the selection groups.
            new SelectChannelViewGroup().BuildGroups();

            // User key and bus navigation groups exist before the per-screen assignments in
            // FunctionList use their ids.
            new UserKeyGroups().BuildGroups();
            new BusNavigationGroups().BuildGroups();

            // Automation screen and overview groups are built before the context groups.
            new AutomationScreenGroups().BuildGroups();
            new OverviewGroups().BuildGroups();

            // Context groups come after the screen level groups that precede them here.
            new ContextGroups().BuildGroups();

            // IO setup groups are built before the effects parameter and effects groups.
            new IoSetupGroups().BuildGroups();

            // Parameter groups come before the effects groups, and both precede event management,
            // which the note below requires to follow the effects groups.
            new EffectsParamsGroups().BuildGroups();
            new EffectsGroups().BuildGroups();

            // TSA-27182: Control Popup vs Function Popup configurable
            new ConnectivityGroups(AssignerControlLocation.ConnectivityCentreScreen).BuildGroups();

            // TSA-29614: Per small screen configurable Quick Label syssym
            new QuickControlLabelGroups().BuildGroups();

            // NOTE: must be after effects groups
            new EventManagementGroups().BuildGroups();

            // TSA-22897: Override expected per screen section nodes for selection highlighting
            new PathLiveSetupGroups().BuildGroups();
            // The path link fast setup groups that FunctionList's per-screen assigners follow.
            new PathLinkFastSetupGroups().BuildGroups();

            // Studio monitor groups are built before the monitor setup and main monitor groups.
            new StudioMonitorGroups().BuildGroups();

            // Monitor setup is built only for the connectivity centre screen, while main
            // monitoring covers both channel view screens, so each builder receives its own array of
            // locations.
            new MonitorSetupGroups(new[] { AssignerControlLocation.ConnectivityCentreScreen }).BuildGroups();
            new MainMonitorGroups(new[] { AssignerControlLocation.ChannelView1, AssignerControlLocation.ChannelView2 }).BuildGroups();

            // Selection combining runs after all the selectable groups above exist.
            new SelectionFunctionCombining().BuildGroups();

            //TSA-32263: transfer credentials for snmp transfer
            new SnmpTransferCredentialsGroup().BuildGroups();

            // NOTE: SelectionGroups must passed any selction chanegs from initial groups
            GroupSelectionFunction.MakeInitialSelections();
            // Generic enum selections are made after the plain group selections, as the last step
            // of startup.
            GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
        }
    }
}
