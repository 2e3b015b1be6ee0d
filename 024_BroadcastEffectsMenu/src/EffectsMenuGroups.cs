/*
 * Builds every assigner group for the effects menu by running six group builders in turn, then
 * makes the initial group selections. The two selection calls come after all six builders have
 * run.
 */
using PRIRORA.AccessControl.AssignerConfig;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.AssignerGroups;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;
using PRIRORA.StatusStrip.AssignerConfig;
using PRIRORA.MainMenuButton.AssignerConfig;
using PRIRORA.ApplicationViewController.AssignerConfig;

namespace BroadcastEffectsMenu
{
    public static class EffectsMenuGroups
    {
        public static void UncheckDockingPane()
        {
            (new BroadcastStatusStripGroups() as GroupBuilder).BuildGroups();
            (new EffectsParamsGroups() as GroupBuilder).BuildGroups();
            (new AccessControlClientGroup() as GroupBuilder).BuildGroups();
            // SurfaceGroupBuilder is the builder defined in this project, and it creates the
            // surface groups whose ids EffectsMenuDataRoot assigns.
            new SurfaceGroupBuilder().BuildGroups();
            (new MainMenuScreenViewGroups() as GroupBuilder).BuildGroups();
            (new ApplicationViewControllerGroups() as GroupBuilder).BuildGroups();

            GroupSelectionFunction.MakeInitialSelections();
            GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
        }


    }
}
