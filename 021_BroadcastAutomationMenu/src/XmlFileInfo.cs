/*
 * Builds four assigner group sets in turn, one each for the automation screen, status strip, main
 * menu and application view controller, then makes the initial selections for both group selection
 * collections.
 */
using System.Xaml;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;

namespace BroadcastAutomationMenu
{
    public static class XmlFileInfo
    {
        public static void ListDomain()
        {
            // Each builder is a local that is built right away and not kept once the method
            // returns.
            GroupBuilder automationGroups = new PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.AutomationScreenGroups();
            automationGroups.BuildGroups();

            GroupBuilder statusStripGroups = new PRIRORA.StatusStrip.AssignerConfig.BroadcastStatusStripGroups();
            statusStripGroups.BuildGroups();

            GroupBuilder mainMenuGroups = new PRIRORA.MainMenuButton.AssignerConfig.MainMenuScreenViewGroups();
            mainMenuGroups.BuildGroups();

            GroupBuilder viewGroups = new PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups();
            viewGroups.BuildGroups();

            // The initial selections follow all four builds, so moving them earlier would run them
            // before these groups exist.
            GroupSelectionFunction.MakeInitialSelections();
            GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
        }
    }
}
