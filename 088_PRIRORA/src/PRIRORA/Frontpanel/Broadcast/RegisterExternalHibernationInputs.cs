/*
 * Registers two hibernation input monitors with the given manager: the UI source placed at Setup
 * and the Surface source placed on the Surface. Each monitor gets a function id made of
 * InputMonitor, then the source's text, then HibernationState.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.Frontpanel.Broadcast
{
  public static class RegisterExternalHibernationInputs
  {
    public static void RegisterInputs(SurfaceHibernationManager hibernationManager)
    {
      RegisterHibernationInput(HibernationSource.UI, AssignerFunctionLocation.Setup, hibernationManager);
      RegisterHibernationInput(HibernationSource.Surface, AssignerFunctionLocation.Surface, hibernationManager);
    }

    private static void RegisterHibernationInput(HibernationSource hibernationSource, AssignerFunctionLocation placementType, SurfaceHibernationManager hibernationManager)
    {
      var hibernationStateId = new FunctionId($"InputMonitor.{hibernationSource}.HibernationState");
      hibernationManager.RegisterInputMonitor(hibernationStateId, hibernationSource, placementType);
    }
  }
}
