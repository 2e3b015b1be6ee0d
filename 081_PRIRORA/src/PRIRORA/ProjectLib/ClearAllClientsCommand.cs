/*
 * A server command that clears every active proxy client, both client data and file data. It waits
 * for async tasks and shows a modal dialog and status-bar indicator.
 */
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;

namespace PRIRORA.ProjectLib
{
  public class ClearAllClientsCommand : ServerCommand
  {
    public ClearAllClientsCommand()
      : base("Clear all clients", Singleton<Project>.Instance.Server.Clients.ResetSyncAndGetActiveProxyClients())
    {
      NeedsModalDialog = true;
      NeedsStatusBarIndicator = true;
    }

    protected override void CreateMainWorkElement()
    {
      MainWorkElement = new ClearClientsWorkElement(JobId, Description, TargetProxies, ClearWaitBehaviour.WaitForAsyncTasks, ClearDataBehaviour.ClearClientAndFsData);
    }

    protected override void CreateErrorRecoveryWorkElement()
    {
      // This is the fallback for a failure and covers the same TargetProxies list as the main
      // element.
      ErrorRecoveryWorkElement = new global::Project.ClearReadyClientsWorkElement(JobId, "Fail-safe clear of remaining good clients.", TargetProxies);
    }
  }
}
