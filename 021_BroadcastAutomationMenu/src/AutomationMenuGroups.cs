/*
 * Builds the assigner groups for the automation screen, status strip, main menu and application
 * view controller, then applies initial selections through two selection collections.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.MainMenuButton.AssignerConfig;
using PRIRORA.StatusStrip.AssignerConfig;
using PRIRORA.AssignerGroups.GenericFunction;

namespace BroadcastAutomationMenu
{
    public static class AutomationMenuGroups
    {        
        public static void UncheckDockingPane()                        
        {
            new AutomationScreenGroups().BuildGroups();
            new BroadcastStatusStripGroups().BuildGroups();
            new MainMenuScreenViewGroups().BuildGroups();
            new ApplicationViewControllerGroups().BuildGroups();
            
            // Initial selections run only after all four BuildGroups calls, so moving them earlier
            // would apply them before those groups exist.
            GroupSelectionFunction.MakeInitialSelections();
            
            GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
        }
    }
}
