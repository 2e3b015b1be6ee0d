using System.IO;
using System.Threading;
using PRIRORA.ProjectLib;

namespace Project
{
  /// <summary>
  /// Writes each input item that supports file system operations into the target directory. Other
  /// items are skipped.
  /// </summary>
  class SaveClientDataToFileSystemWorkElement : WorkElement
  {
    public SaveClientDataToFileSystemWorkElement(WorkElement parentElement, string archivePath, ThreadPriority? priority = null) :
        base(parentElement, "Save all client data to FS", priority)
    {
      this.targetPath = archivePath;
    }

    private readonly string targetPath;

    protected override void DoTheWork()
    {
      // Creating the directory up front means each item can write straight into it.
      if (!Directory.Exists(targetPath))
      {
        Directory.CreateDirectory(targetPath);
      }
      foreach (WorkElementData d in InputData)
      {
          (d as IPerformsFileSystemOperations)?.SaveToFileSystem(targetPath);
      }
    }
  }
}
