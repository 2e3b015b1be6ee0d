/*
 * Builds and loads a container view model holding five app entries, an aggregate loading bar and
 * two LED switch assigner controls, and hands initial assignments to a shared group manager. The
 * constructor creates every child and registers it through AddChildren. Load first runs the base
 * load. It then loads the scoped children inside one non-regular assigner scope at index zero and
 * builds assigner controls for the two switches, each keyed by a name string.
 * MakeInitialAssignments passes a node collection and a first message from DockingPaneEventArgs to
 * GroupManager.Instance.
 */
using System.Collections.Generic;

using PRIRORA.AppManager; 
using PRIRORA.AppManager.Data;
using PRIRORA.AssignerGroups; 
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework; 
using PRIRORA.UIFramework.Assigner; 

namespace BroadcastAppManager
{
    class ProjectInvoker : ContainerViewModel, IMakesInitialAssignments
    {
        public ProjectInvoker()
        {
            // Each readonly field is assigned inside the AddChildren argument list, so creating a
            // child and registering it happen in one step, in the order listed; this is legal only
            // because it runs in the constructor.
            AddChildren
            (
                channelView1 = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.ChannelView1), "Channel View")
                , overview = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.Overview), "Overview")
                , automationMenu = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.AutomationMenu), "Automation Menu")
                , effectsMenu = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.EffectsMenu), "Effects Menu")
                , setupMenu = new AppManagerAppViewModel(NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.SetupMenu), "Setup Menu")

                , aggregateLoadingBar = new AppAggregateLoadingViewModel()

                , loadMinimised = new LedSwitchAssignerControlViewModel()
                , resetWindowAttributes = new LedSwitchAssignerControlViewModel()
            );
        }
        readonly AppManagerAppViewModel channelView1;
        readonly AppManagerAppViewModel overview;
        readonly AppManagerAppViewModel automationMenu;
        readonly AppManagerAppViewModel effectsMenu;
        readonly AppManagerAppViewModel setupMenu;
        readonly AppAggregateLoadingViewModel aggregateLoadingBar;
        readonly LedSwitchAssignerControlViewModel loadMinimised;
        readonly LedSwitchAssignerControlViewModel resetWindowAttributes;


        public AppManagerAppViewModel ChannelView1
        {
            get { return channelView1; }
        }

        public AppManagerAppViewModel Overview
        {
            get { return overview; }
        }

        public AppManagerAppViewModel AutomationMenu
        {
            get { return automationMenu; }
        }

        public AppManagerAppViewModel EffectsMenu
        {
            get { return effectsMenu; }
        }

        public AppManagerAppViewModel SetupMenu
        {
            get { return setupMenu; }
        }

        public AppAggregateLoadingViewModel AggregateLoadingBar
        {
            get { return aggregateLoadingBar; }
        }


        public LedSwitchAssignerControlViewModel LoadMinimised
        {
            get { return loadMinimised; }
        }

        public LedSwitchAssignerControlViewModel ResetWindowAttributes
        {
            get { return resetWindowAttributes; }
        }

        public override void Load()
        {
            // The base load runs before any scoped loading, so whatever it prepares is in place
            // first.
            base.Load();

            // The scope lives until the end of the using block, so both LoadAllScopedChildren and
            // BuildAssignerControls run while it is alive.
            using (var scope = new AssignerScope
            {
                Regularity = AssignerRegularity.NotRegular,
                Regular = 0,
                Index = 0
            })
            {
                LoadAllScopedChildren(scope);
                // Each switch is mapped to a string key that matches its property name; only these
                // two entries are built here.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { LoadMinimised, "LoadMinimised" },
                    { ResetWindowAttributes, "ResetWindowAttributes" },
                });
            }
        }

        public void MakeInitialAssignments ()
        {
            // Both arguments are read as static members of DockingPaneEventArgs, so no event
            // instance is needed, and the assignment goes through the single shared
            // GroupManager.Instance.
            GroupManager.Instance.Assign(DockingPaneEventArgs.nodeCollection, DockingPaneEventArgs.firstMessage);
        }
    }
}
