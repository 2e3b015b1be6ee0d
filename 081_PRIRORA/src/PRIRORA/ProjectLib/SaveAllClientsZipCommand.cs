/*
 * A server command that saves the project's unassigned showfile-follower clients into one archive
 * at a given path. The target list is taken when the command is constructed, and the work itself
 * is a save work element.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
  public class SaveAllClientsZipCommand : ServerCommand
  {
    private readonly string saveAsPath;

    public SaveAllClientsZipCommand(string archivePath)
      : base($"Save to file: '{Path.GetFileName(archivePath)}'", Singleton<Project>.Instance.Server.Clients.GetUnassignedShowfileFollowers() )
    {
      // The full path is kept for the work element and exposed as CommandFilePath; the description
      // shows only the file name.
      CommandFilePath = saveAsPath = archivePath;
      NeedsModalDialog = true;
      NeedsStatusBarIndicator = true;
    }

    protected override void CreateMainWorkElement()
    {
      MainWorkElement = new global::Project.SaveAllClientsZipWorkElement(JobId, Description, saveAsPath, TargetProxies);
    }
  }
}
