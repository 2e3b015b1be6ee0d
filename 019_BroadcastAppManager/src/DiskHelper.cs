/*
 * Builds the app-manager functions for five broadcast screens and publishes each screen's
 * load-by-default setting. OpenSolution makes three functions that all screens share.
 * ConnectNetwork then registers each screen's start-sequencer id with them and returns a
 * per-screen LoadByDefaultFunction, which is stored in the matching property. DiskContext reads
 * those properties, so OpenSolution must run before it.
 */
namespace BroadcastAppManager
{
    using PRIRORA.AppManager.Functions;
    using PRIRORA.NetworkDatabaseLib;
    using PRIRORA.NetworkTypes;

    public static class DiskHelper
    {
        public static void OpenSolution()
        {
		// One instance of each of these three functions serves all five screens, and each screen
		// joins it through RegisterByAppId.
		var loadMinimisedFunction = new LoadMinimisedFunction("LoadMinimised", AssignerRegularity.Default, 0, 0, new[] { "LMin", "Load Minimised" });

        	var resetWindowsFunction = new AppManagerResetWindowsFunction("ResetWindowAttributes",
        	                                                              new[] { "Reset Positions To Main Screen" });

        	var restoreWindowsFunction = new AppManagerRestoreWindowsFunction("RestoreWindowFunction", AssignerRegularity.Default, 0, 0,
        	                                                                  new[]
        	                                                                  	{"RWin", "Restore Window Attributes"});

			ChannelView1LoadByDefault = ConnectNetwork(NetworkComponentType.Broadcast_ChannelView_1, loadMinimisedFunction, resetWindowsFunction, restoreWindowsFunction);
			OverviewScreenLoadByDefault = ConnectNetwork(NetworkComponentType.Broadcast_OverviewScreen, loadMinimisedFunction, resetWindowsFunction, restoreWindowsFunction);
			AutomationMenuLoadByDefault = ConnectNetwork(NetworkComponentType.Broadcast_AutomationMenu, loadMinimisedFunction, resetWindowsFunction, restoreWindowsFunction);
			EffectsMenuLoadByDefault = ConnectNetwork(NetworkComponentType.Broadcast_EffectsMenu, loadMinimisedFunction, resetWindowsFunction, restoreWindowsFunction);
			SetupMenuLoadByDefault = ConnectNetwork(NetworkComponentType.Broadcast_SetupMenu, loadMinimisedFunction, resetWindowsFunction, restoreWindowsFunction);

        	// The names "AggregateLoading", "LoadMinimised" and "ResetWindowAttributes" match
        	// entries that DockingPaneEventArgs adds to its groups, so renaming a function means
        	// renaming that entry too.
        	new AppAggregateLoadingFunction("AggregateLoading", new[] { "Aggregate Loading" });
        }
        
		/// <summary>
		/// These stay null until OpenSolution assigns them, and the private setters leave this
		/// class as their only writer.
		/// </summary>
		public static LoadByDefaultFunction ChannelView1LoadByDefault { get; private set; }	    
		public static LoadByDefaultFunction OverviewScreenLoadByDefault { get; private set; }
		public static LoadByDefaultFunction AutomationMenuLoadByDefault { get; private set; }
		public static LoadByDefaultFunction EffectsMenuLoadByDefault { get; private set; }
		public static LoadByDefaultFunction SetupMenuLoadByDefault { get; private set; }

		private static LoadByDefaultFunction ConnectNetwork(NetworkComponentType networkComponentType, LoadMinimisedFunction loadMinimisedFunction, AppManagerResetWindowsFunction resetWindowsFunction, AppManagerRestoreWindowsFunction restoreWindowFunction)
		{
			var networkComponentString = networkComponentType.GetSystemStartSequencerId();
            var appManagerControllerButtonBuilder =  new AppManagerButtonBuilder(networkComponentString, networkComponentString, loadMinimisedFunction);

            loadMinimisedFunction.RegisterByAppId(networkComponentString);
			resetWindowsFunction.RegisterByAppId(networkComponentString);
			restoreWindowFunction.RegisterByAppId(networkComponentString);

        	// The name is the id followed by "LoadByDefault", so an id S gives "SLoadByDefault".
        	// This is the same name DockingPaneEventArgs puts in its control and function groups
        	// for that screen.
        	return new LoadByDefaultFunction(networkComponentString + "LoadByDefault", AssignerRegularity.Default, 0, 0, new[] { "LBDF", "Load by Default" });
		}
    }
}
