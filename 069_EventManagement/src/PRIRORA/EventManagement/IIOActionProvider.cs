#region Using Directives


using PRIRORA.IOActionManagement;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;

#endregion

namespace PRIRORA.EventManagement
{
  /// <summary>
  /// An Interface that provides IOAction management of paths.
  /// </summary>
  public interface IIOActionProvider
  {
     /// <summary>
     /// Link to InputActions configuration
     /// </summary>
     MultiInputActionsConfiguration GetInputActions(int cueUniqueId);
     /// <summary>
     /// Looks up one input action by the cue's unique id and the action's index within that cue.
     /// </summary>
     InputAction FindInputAction(int cueUniqueId, int actionIndex);

     /// <summary>
     /// Link to OutputActions configuration
     /// </summary>
     MultiOutputActionsConfiguration GetOutputActions(int cueUniqueId);
     /// <summary>
     /// Output counterpart of FindInputAction, keyed the same way by cue unique id and action
     /// index.
     /// </summary>
     OutputAction FindOutputAction(int cueUniqueId, int actionIndex);
  }
}
