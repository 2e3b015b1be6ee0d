/*
 * Reads the load-by-default setting of five broadcast screens from DiskHelper: channel view 1,
 * overview, automation, effects and setup, in that order. For each setting that is true, it
 * presses that screen's launch button on the data root. If the view model is not a ProjectInvoker,
 * nothing is pressed.
 */
namespace BroadcastAppManager
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;


    internal static class DiskContext
    {
        public static void ListDomain(ContainerViewModel viewModel)
        {
			SplitFunction(viewModel);
        }
		
		// Called on startup to apply settings
        public static void SplitFunction(ContainerViewModel viewModel)
        {
			// DiskHelper.OpenSolution must have run first. Until it does, these properties are
			// null and reading CurrentBoolValue throws a NullReferenceException.
			if (DiskHelper.ChannelView1LoadByDefault.CurrentBoolValue.BoolValue)
			{
				{
					// Because of `as`, a view model of any other type gives null, and the press is
					// skipped rather than throwing.
					ProjectInvoker dold = viewModel as ProjectInvoker;
					if (dold != null)
				    	dold.ChannelView1.Button.AppLauncher.SendPress();
				} 
			}
			if (DiskHelper.OverviewScreenLoadByDefault.CurrentBoolValue.BoolValue)
			{
				{
					ProjectInvoker dold = viewModel as ProjectInvoker;
					if (dold != null)
				    	dold.Overview.Button.AppLauncher.SendPress();
				} 
			}
			if (DiskHelper.AutomationMenuLoadByDefault.CurrentBoolValue.BoolValue)
			{
				{
					ProjectInvoker dold = viewModel as ProjectInvoker;
					if (dold != null)
				    	dold.AutomationMenu.Button.AppLauncher.SendPress();
				} 
			}
			if (DiskHelper.EffectsMenuLoadByDefault.CurrentBoolValue.BoolValue)
			{
				{
					ProjectInvoker dold = viewModel as ProjectInvoker;
					if (dold != null)
				    	dold.EffectsMenu.Button.AppLauncher.SendPress();
				} 
			}
			if (DiskHelper.SetupMenuLoadByDefault.CurrentBoolValue.BoolValue)
			{
				{
					ProjectInvoker dold = viewModel as ProjectInvoker;
					if (dold != null)
				    	dold.SetupMenu.Button.AppLauncher.SendPress();
				} 
			}
		}
    }
}
