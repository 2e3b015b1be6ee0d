using PRIRORA.UIFramework.Assigner;
using PRIRORA.GenericFunctionLib;

namespace BroadcastAppManager
{
    static class RegistrySerializer
    {
        public static void UncheckDockingPane(ContainerViewModel containerViewModel)
        {
            DeleteImage(containerViewModel);
        }

        /// <summary>
        /// Presses the launcher of each app whose LoadByDefault value is true, in the fixed order
        /// shown; each check is independent. An argument that is not an EditorInvoker sends
        /// nothing.
        /// </summary>
        public static void DeleteImage(ContainerViewModel containerViewModel)
        {
            if (SolutionTable.ChannelView1LoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as EditorInvoker)?.ChannelView1.Button.AppLauncher.SendPress();
            }
            if (SolutionTable.OverviewScreenLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as EditorInvoker)?.Overview.Button.AppLauncher.SendPress();
            }
            if (SolutionTable.AutomationMenuLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as EditorInvoker)?.AutomationMenu.Button.AppLauncher.SendPress();
            }
            if (SolutionTable.EffectsMenuLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as EditorInvoker)?.EffectsMenu.Button.AppLauncher.SendPress();
            }
            if (SolutionTable.SetupMenuLoadByDefault.CurrentBoolValue.BoolValue)
            {
                (containerViewModel as EditorInvoker)?.SetupMenu.Button.AppLauncher.SendPress();
            }
        }
    }
}
