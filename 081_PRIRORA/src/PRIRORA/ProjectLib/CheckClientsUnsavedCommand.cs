/*
 * A quiet server command that checks the project's unassigned showfile-follower clients for
 * unsaved data, with no modal dialog or status-bar indicator. The target list is fetched once,
 * when the command is constructed.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
  public class CheckClientsUnsavedCommand : ServerCommand
  {
    public CheckClientsUnsavedCommand()
      : base("Check clients for unsaved data", Singleton<Project>.Instance.Server.Clients.GetUnassignedShowfileFollowers())
    {
      NeedsModalDialog = false;
      NeedsStatusBarIndicator = false;
    }

    protected override void CreateMainWorkElement()
    {
      MainWorkElement = new CheckAllUnsavedWorkElement(JobId, Description, TargetProxies);
    }
  }
}
