/*
 * Builds the Setup Menu's assigner groups by running a series of group builders in a fixed order,
 * then makes the initial group selections once every builder has run.
 */
#region References

using PRIRORA.AccessControl.AssignerConfig;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.MainMenuButton.AssignerConfig;
using PRIRORA.StatusStrip.AssignerConfig;

#endregion

namespace PRIRORA.BroadcastSetupMenu.AssignerConfig
{
    internal static class SetupMenuGroupCreator
    {
        /// <summary>
        /// Each builder instance is created, used once and then dropped, so its groups last only
        /// through whatever its BuildGroups registers elsewhere.
        /// </summary>
        internal static void BuildGroups()
        {
            // broadcast-specific groups for the Setup Menu
            new ConsoleConfigurationGroups().BuildGroups();
            new AccessControlSetupGroup().BuildGroups();
            new AccessControlClientGroup().BuildGroups();
            new LayerManagerGroups().BuildGroups();
            new IoSetupGroups().BuildGroups();
            new EventManagementGroups().BuildGroups();
            new PathLiveSetupGroups().BuildGroups();
            new SetupFileBrowserGroups().BuildGroups();
            new SetupGroups().BuildGroups(); 

            // groups that are used for highlighting and exclusivity
            new BroadcastStatusStripGroups().BuildGroups();
            new MainMenuScreenViewGroups().BuildGroups();

            new ApplicationViewControllerGroups().BuildGroups();

            // These calls run after every builder above, so the initial selections are made with
            // all of this method's groups already built.
            GroupSelectionFunction.MakeInitialSelections();
            GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
        }
    }
}
