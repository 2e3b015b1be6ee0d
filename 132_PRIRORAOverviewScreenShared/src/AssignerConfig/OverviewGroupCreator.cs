/*
 * Builds the assigner groups for the overview screen, main menu screen view and application view
 * controller, one after another, through a single static entry point.
 */
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.MainMenuButton.AssignerConfig;
using PRIRORA.OverviewScreen.Shared.AssignerConfig.GroupBuilders;

namespace PRIRORA.OverviewScreen.Shared.AssignerConfig
{
    public static class OverviewGroupCreator
    {
        public static void BuildGroups()
        {
            // Each builder is a new instance used once, so every call to this method runs all
            // three BuildGroups calls again, in this fixed order.
            new OverviewGroups().BuildGroups();
            new MainMenuScreenViewGroups().BuildGroups();
            new ApplicationViewControllerGroups().BuildGroups();
        }
    }
}
