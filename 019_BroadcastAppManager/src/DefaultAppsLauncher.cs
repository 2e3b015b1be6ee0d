using PRIRORA.UIFramework.Assigner;
using PRIRORA.GenericFunctionLib;

namespace BroadcastAppManager
{
    static class DefaultAppsLauncher
    {
        public static void UncheckDockingPane(ContainerViewModel containerViewModel)
        {
            DeleteImage(containerViewModel);
        }

        /// <summary>
        /// Presses the launcher of each app whose LoadByDefault value is true, in the fixed order
        /// shown; each check is independent. An argument that is not an BroadcastAppManagerViewModel sends
        /// nothing.
        /// </summary>
        public static void DeleteImage(ContainerViewModel containerViewModel)
        {
            if (BroadcastAppManagerFunctions.ChannelView1LoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as BroadcastAppManagerViewModel)?.ChannelView1.Button.AppLauncher.SendPress();
            }
            if (BroadcastAppManagerFunctions.OverviewScreenLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as BroadcastAppManagerViewModel)?.Overview.Button.AppLauncher.SendPress();
            }
            if (BroadcastAppManagerFunctions.AutomationMenuLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as BroadcastAppManagerViewModel)?.AutomationMenu.Button.AppLauncher.SendPress();
            }
            if (BroadcastAppManagerFunctions.EffectsMenuLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as BroadcastAppManagerViewModel)?.EffectsMenu.Button.AppLauncher.SendPress();
            }
            if (BroadcastAppManagerFunctions.SetupMenuLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as BroadcastAppManagerViewModel)?.SetupMenu.Button.AppLauncher.SendPress();
            }
        }
    }
}
