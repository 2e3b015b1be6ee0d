/*
 * Creates the shared app-manager functions once and registers them for five component types by
 * sequencer id. Each app's LoadByDefault function is kept in a static property, which stays null
 * until CopyActivity runs.
 */
using PRIRORA.AppManager.Functions;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.NetworkUtils.Platform;

namespace BroadcastAppManager
{
    public static class BroadcastAppManagerFunctions
    {
        /// <summary>
        /// The three shared functions are made once and passed to every RegisterAppFunctions call,
        /// so all five apps register against the same instances. Calling this again replaces the
        /// properties with new functions.
        /// </summary>
        public static void CopyActivity()
        {
            var loadMinimised = new LoadMinimisedFunction("LoadMinimised", AssignerRegularity.Instance, 0, 0, new[] { "LMin", "Load Minimised" });
            var resetWindows = new AppManagerResetWindowsFunction("ResetWindowAttributes", new[] { "Reset Positions To Main Screen" });
            var restoreWindowAttributes = new AppManagerRestoreWindowsFunction("RestoreWindowFunction", AssignerRegularity.Instance, 0, 0, new[] { "RWin", "Restore Window Attributes" });

            ChannelView1LoadByDefault = RegisterAppFunctions(NetworkComponentType.Replicator, loadMinimised, resetWindows, restoreWindowAttributes);
            OverviewScreenLoadByDefault = RegisterAppFunctions(NetworkComponentType.FrontPanelOverview, loadMinimised, resetWindows, restoreWindowAttributes);
            AutomationMenuLoadByDefault = RegisterAppFunctions(NetworkComponentType.AutomationMenu, loadMinimised, resetWindows, restoreWindowAttributes);
            EffectsMenuLoadByDefault = RegisterAppFunctions(NetworkComponentType.EffectsMenu, loadMinimised, resetWindows, restoreWindowAttributes);
            SetupMenuLoadByDefault = RegisterAppFunctions(NetworkComponentType.SetupMenu, loadMinimised, resetWindows, restoreWindowAttributes);

            // The aggregate loading function is created but not stored; only its construction is
            // needed here.
            var _ = new AppAggregateLoadingFunction("AggregateLoading", new[] { "Aggregate Loading" });
        }

        public static LoadByDefaultFunction ChannelView1LoadByDefault { get; private set; }
        public static LoadByDefaultFunction OverviewScreenLoadByDefault { get; private set; }
        public static LoadByDefaultFunction AutomationMenuLoadByDefault { get; private set; }
        public static LoadByDefaultFunction EffectsMenuLoadByDefault { get; private set; }
        public static LoadByDefaultFunction SetupMenuLoadByDefault { get; private set; }

        /// <summary>
        /// For one component it builds a button builder from the sequencer id, registers the three
        /// shared functions under that id, and returns a new function named id + "LoadByDefault".
        /// For example, id "X" gives "XLoadByDefault", the name BroadcastAppManagerGroups adds to
        /// its function group.
        /// </summary>
        private static LoadByDefaultFunction RegisterAppFunctions(NetworkComponentType component, LoadMinimisedFunction loadMinimised, AppManagerResetWindowsFunction windowsFunction, AppManagerRestoreWindowsFunction windowsRestoreFunction)
        {
            var _ = new AppManagerButtonBuilder(component.GetSystemStartSequencerId(), component.GetSystemStartSequencerId(), loadMinimised);
            loadMinimised.RegisterByAppId(component.GetSystemStartSequencerId());
            windowsFunction.RegisterByAppId(component.GetSystemStartSequencerId());
            windowsRestoreFunction.RegisterByAppId(component.GetSystemStartSequencerId());
            var item = new LoadByDefaultFunction(component.GetSystemStartSequencerId() + "LoadByDefault", AssignerRegularity.Instance, 0, 0, new[] { "LBDF", "Load by Default" });
            return item;
        }
    }

}
