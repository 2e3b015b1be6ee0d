using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
  /// <summary>
  /// Saves one client's items. The client's window is hidden while saving and shown again at the
  /// end.
  /// </summary>
  class SaveProxyClientWorkElement : WorkElement
  {
    private readonly ProxyClient activeProvider;
    private readonly SaveRequestDataMode currentDataMode;
    private readonly string tempDirPath;
    private IEnumerable<ProjectItemStatusData> itemData;
    private readonly List<ProjectItemStatusData> fileSaveData = new List<ProjectItemStatusData>();
    private readonly List<ProjectItemStatusData> missingItemData = new List<ProjectItemStatusData>();
    private readonly List<ProjectItemFileData> unsavedFileData = new List<ProjectItemFileData>();
    private readonly List<WorkElement> workElements = new List<WorkElement>();

    public SaveProxyClientWorkElement(WorkElement parentElement, string description, ProxyClient activeProvider, SaveRequestDataMode dataMode) :
        base(parentElement, description)
    {
      this.activeProvider = activeProvider;
      this.currentDataMode = dataMode;
      this.tempDirPath = SystemFilePaths.ProjectTempDir;
    }

    protected override void DoTheWork()
    {
      // Child elements are only built here; they all run in the loop below. GetItemsStatus is the
      // exception, because it runs at once.
      workElements.Add(new CommandCallbackWorkElement(this, CallbackOpType.SaveStart, activeProvider.Details));
      workElements.Add(new ClientWorkElement(this, activeProvider, new CommandModeWorkRequest(activeProvider.Details.TagName, CommandMode.Save)));
      // Sorting must come before the save elements are added, because it fills the lists they
      // read.
      SortItems();
      AddSaveWorkElements();
      AddMissingItemSaveWorkElements();
      // Unsaved temp files are deleted now, while the list is built, before any of the save
      // elements run.
      DeleteUnsavedTempFiles();
      workElements.Add(new CommandCallbackWorkElement(this, CallbackOpType.SaveEnd, activeProvider.Details));
      workElements.Add(new ClientWorkElement(this, activeProvider, new CommandModeWorkRequest(activeProvider.Details.TagName, CommandMode.Reset)));


      foreach (WorkElement we in workElements)
      {
        we.Run();
        // Output items that are not BinaryProjectItemData are added as null entries.
        foreach (WorkElementData d in we.OutputData)
        {
          var pifd = d as BinaryProjectItemData;
          OutputData.Add(pifd);
        }
        FeedbackData.Add(new WorkElementStringData { StringData = we.Info.UserDescription });
      }
    }

    private void AddSaveWorkElements()
    {
      foreach (ProjectItemStatusData pifsd in fileSaveData)
      {
        var w = new ClientWorkElement(this, activeProvider, new SaveWorkRequest(pifsd.ItemName, activeProvider.Details.TagName, currentDataMode));
        workElements.Add(w);
      }
    }

    private void AddMissingItemSaveWorkElements()
    {
      foreach (ProjectItemStatusData pifsd in missingItemData)
      {
        var w = new ClientWorkElement(this, activeProvider, new SaveWorkRequest(pifsd.ItemName, activeProvider.Details.TagName, SaveRequestDataMode.SaveCurrentDataIfAny));
        workElements.Add(w);
      }
    }

    private void DeleteUnsavedTempFiles()
    {
      foreach (ProjectItemFileData pifd in unsavedFileData)
      {
        pifd.DeleteInFileSystem(tempDirPath);
        FeedbackData.Add(new FileModificationLogData
        {
            ModificationType = FileModificationType.DeletionInTempDir,
            ModificationTime = DateTime.Now,
            FsPath = pifd.GetFullPath(tempDirPath)
        });
      }
    }

    private void SortItems()
    {
      // The status request runs at once so that the sorting below can use its result.
      itemData = GetItemsStatus();
      foreach (ProjectItemStatusData pifsd in itemData)
      {
        var pifd = new ProjectItemFileData { ClientTagName = this.activeProvider.Details.TagName, ItemFileName = pifsd.ItemName };
        bool exists = pifd.ExistsInFileSystem(tempDirPath);
        // The branches are checked in order, so each item lands in at most one list. Unsaved items
        // go to deletion unless the mode is TemporaryPrograms.
        if (pifsd.ModStatus == ModificationStatus.Unsaved && currentDataMode != SaveRequestDataMode.ClearDirtyFlag)
        {
          unsavedFileData.Add(pifd);
        }
        else if (pifsd.ModStatus == ModificationStatus.DoesNotExist ||
                 exists == false)
        {
          missingItemData.Add(pifsd);
        }
        else if (ShouldSave(pifsd))
        {
          fileSaveData.Add(pifsd);
        }
      }
    }

    private IEnumerable<ProjectItemStatusData> GetItemsStatus()
    {
      // The TemporaryPrograms mode asks for all user items; every other mode asks only for
      // unchanged ones.
      ItemsGetMode igm = currentDataMode == SaveRequestDataMode.ClearDirtyFlag ?
        ItemsGetMode.MergeRequests :
        ItemsGetMode.NoMergeRequests;
      var simd = new ClientWorkElement(this, activeProvider, new GetItemsStatusWorkRequest(activeProvider.Details.TagName, igm));
      simd.Run();
      return simd.OutputData.OfType<ProjectItemStatusData>();
    }

    /// <summary>
    /// In the ModifiedPrograms mode only Modified items are saved; in the TemporaryPrograms mode
    /// Unsaved items are saved too; in other modes anything that is not Unsaved is saved.
    /// </summary>
    private bool ShouldSave(ProjectItemStatusData pifsd)
    {
      return currentDataMode == SaveRequestDataMode.SaveIfDirty ?
        pifsd.ModStatus == ModificationStatus.Modified :
        (currentDataMode == SaveRequestDataMode.ClearDirtyFlag || pifsd.ModStatus != ModificationStatus.Unsaved);
    }
  }
}
