/*
 * Configures the assigner by having each group builder build its groups in turn, including this
 * menu's SurfaceGroups. Initial selections for the group-selection functions are made only after
 * every builder has run.
 */
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.MainMenuButton.AssignerConfig;
using PRIRORA.StatusStrip.AssignerConfig;
using PRIRORA.AccessControl.AssignerConfig;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;

namespace BroadcastEffectsMenu
{
  public static class EntryPoint
  {
    public static void ConfigureAssigner()
    {
      ((GroupBuilder) new BroadcastStatusStripGroups()).BuildGroups();
      ((GroupBuilder) new EffectsParamsGroups()).BuildGroups();
      ((GroupBuilder) new AccessControlClientGroup()).BuildGroups();
      // SurfaceGroups needs no cast, because it derives directly from GroupBuilder.
      new SurfaceGroups().BuildGroups();
      ((GroupBuilder) new MainMenuScreenViewGroups()).BuildGroups();
      ((GroupBuilder) new ApplicationViewControllerGroups()).BuildGroups();
      GroupSelectionFunction.MakeInitialSelections();
      GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
    }
  }
}
