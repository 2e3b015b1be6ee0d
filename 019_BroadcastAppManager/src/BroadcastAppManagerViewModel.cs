/*
 * Builds the view model for a broadcast app manager screen from five app entries, an aggregate
 * loading bar and two LED switch assigner controls. Each app entry is keyed by the system start
 * sequencer id of a network component type and given a display label. The constructor registers
 * all eight fields as children. Load then loads them inside one App Manager assigner scope and
 * builds the two switch controls under string names. MakeInitialAssignments hands a session token
 * and a version collection to the shared group manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.GenericFunctionLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.RalneRen;
using PRIRORA.AppManager.Data;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerGroups;

namespace BroadcastAppManager
{
    class BroadcastAppManagerViewModel : ContainerViewModel, IMakesInitialAssignments
    {
        /// <summary>
        /// Each entry pairs a sequencer id derived from a component type with its label, and the
        /// label need not match the type, e.g. Automation Menu uses the system setup menu type.
        /// </summary>
        private readonly AppManagerAppViewModel channelView1 = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.SOFT_KEY_MENU1), "Channel View");
        private readonly AppManagerAppViewModel overview = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.OVERVIEW), "Overview");
        private readonly AppManagerAppViewModel automationMenu = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.SYSTEM_SETUP_MENU), "Automation Menu");
        private readonly AppManagerAppViewModel effectsMenu = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.DYNAMICS_EQ_MENU), "Effects Menu");
        private readonly AppManagerAppViewModel setupMenu = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.NETWORK_SETUP_MENU), "Setup Menu");
        private readonly AppAggregateLoadingViewModel aggregateLoadingBar = new AppAggregateLoadingViewModel();
        private readonly LedSwitchAssignerControlViewModel loadMinimised = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel resetWindowAttributes = new LedSwitchAssignerControlViewModel();


        public BroadcastAppManagerViewModel()
        {
            // All eight fields are added here, including the two switch controls that Load later
            // also builds as assigner controls.
            this.AddChildren(channelView1, overview, automationMenu, effectsMenu, setupMenu, aggregateLoadingBar, loadMinimised, resetWindowAttributes);
        }

        public AppManagerAppViewModel ChannelView1 => channelView1;

        public AppManagerAppViewModel Overview => overview;

        public AppManagerAppViewModel AutomationMenu => automationMenu;

        public AppManagerAppViewModel EffectsMenu => effectsMenu;

        public AppManagerAppViewModel SetupMenu => setupMenu;

        public AppAggregateLoadingViewModel AggregateLoadingBar => aggregateLoadingBar;

        public LedSwitchAssignerControlViewModel LoadMinimised => loadMinimised;

        public LedSwitchAssignerControlViewModel ResetWindowAttributes => resetWindowAttributes;

        public override void Load()
        {
            // The base load runs before the scope opens, so it does not happen under the App
            // Manager scope.
            base.Load();
            // Children and assigner controls share one scope with App Manager regularity and both
            // Regular and Index set to zero, and the using block disposes it only after the
            // controls below are built.
            using (var assignerScope = new AssignerScope { Regularity = AssignerRegularity.AppManager, Regular = 0, Index = 0 })
            {
                this.LoadAllScopedChildren(assignerScope);

                //We are the App Manager, therefore we load the App Manager assigner controls.
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                    { LoadMinimised, "LoadMinimised" },
                    { ResetWindowAttributes, "ResetWindowAttributes" },
                });
            }
        }

        public void MakeInitialAssignments()
        {
            // Goes through the single shared GroupManager instance, so this assignment is visible
            // to every other user of that instance.
            Singleton<GroupManager>.Instance.Assign(BroadcastAppManagerGroups.sessionToken, BroadcastAppManagerGroups.versionCollection);
        }
    }
}
