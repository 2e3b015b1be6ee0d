/*
 * Saves one proxy client's project items. It first asks the client for item statuses and sorts
 * each item into one of three groups: files to delete from the temp directory, items to save in
 * full, and items to save with the configured mode. It then queues a save-start callback, a
 * request that turns off trace and async, the save requests, a save-end callback and a return to
 * normal mode, and runs them in that order. Output from each queued element is passed on as this
 * element's output. Feedback records each element's description and each file deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;
namespace Project
{
    internal class MenuContextPaneEditor : WorkElement
    {
        private readonly ProxyClient client;
        private readonly SaveRequestDataMode saveMode;
        private readonly string tempDir;
        /// <summary>
        /// Filled by SortItems and turned into SaveWorkRequests that use saveMode.
        /// </summary>
        private readonly List<ProjectItemStatusData> itemsToSave = new List<ProjectItemStatusData>();
        /// <summary>
        /// Filled by SortItems and always saved with SaveAll, whatever saveMode is.
        /// </summary>
        private readonly List<ProjectItemStatusData> itemsToSaveFully = new List<ProjectItemStatusData>();
        /// <summary>
        /// Files removed from the temp directory during DoTheWork itself, not through a queued
        /// element.
        /// </summary>
        private readonly List<ProjectItemFileData> filesToDelete = new List<ProjectItemFileData>();
        /// <summary>
        /// Run in insertion order, so the order of the Add calls in DoTheWork is the order of the
        /// client requests.
        /// </summary>
        private readonly List<WorkElement> workElements = new List<WorkElement>();
        private IEnumerable<ProjectItemStatusData> itemStatuses;

        public MenuContextPaneEditor(WorkElement parent, string description, ProxyClient proxyClient, SaveRequestDataMode mode) : base(parent, description)
        {
            client = proxyClient;
            saveMode = mode;
            tempDir = SystemFilePaths.ProjectTempDir;
        }

        protected override void DoTheWork()
        {
            workElements.Add(new IconPaneEditor(this, CallbackOpType.SaveStart, client.Details));
            workElements.Add(new ClientWorkElement(this, client, new CommandModeWorkRequest(client.Details.TagName, CommandMode.DisableTraceAndAsync)));

            // SortItems must come first because the next three calls read the lists it fills. It
            // also runs a status request against the client at once, before any queued element has
            // run.
            SortItems();
            AddSaveWithModeElements();
            AddFullSaveElements();
            // The deletions happen right away, so they finish before the SaveStart callback queued
            // above has run.
            DeleteRemovedFiles();

            workElements.Add(new IconPaneEditor(this, CallbackOpType.SaveEnd, client.Details));

            workElements.Add(new ClientWorkElement(this, client,
                new CommandModeWorkRequest(client.Details.TagName, CommandMode.Normal)));


            // Nothing queued so far has run; every callback and request is sent here, in list
            // order.
            foreach (WorkElement element in workElements)
            {
                element.Run();
                foreach (WorkElementData data in element.OutputData)
                {
                    BinaryProjectItemData binaryProjectItemData = data as BinaryProjectItemData;
                    OutputData.Add(binaryProjectItemData);
                }
                FeedbackData.Add(new WorkElementStringData { StringData = element.Info.UserDescription});
            }
        }

        private void AddSaveWithModeElements()
        {
            foreach (ProjectItemStatusData projectItemData in itemsToSave)
            {
                ClientWorkElement element = new ClientWorkElement(this, client,
                    new SaveWorkRequest(projectItemData.ItemName, client.Details.TagName, saveMode));
                workElements.Add(element);
            }
        }

        private void AddFullSaveElements()
        {
            foreach (ProjectItemStatusData item in itemsToSaveFully)
            {
                ClientWorkElement element = new ClientWorkElement(this, client, new SaveWorkRequest(item.ItemName, client.Details.TagName, SaveRequestDataMode.SaveAll));
                workElements.Add(element);
            }
        }

        private void DeleteRemovedFiles()
        {
            foreach (ProjectItemFileData item in filesToDelete)
            {
                item.DeleteInFileSystem(tempDir);
                FeedbackData.Add(new FileModificationLogData { ModificationType = FileModificationType.DeletionInTempDir, ModificationTime = DateTime.Now, FsPath = item.GetFullPath(tempDir)});
            }
        }

        /// <summary>
        /// The checks are applied in order. An item is deleted only when it is marked Deleted and
        /// the mode is not SaveDeleted. It gets a full save when it is unmodified or its file is
        /// missing. Otherwise NeedsSave decides. Example: an item marked Deleted under SaveDeleted
        /// whose file exists passes neither of the first two checks, and NeedsSave returns false,
        /// so it lands in no list.
        /// </summary>
        private void SortItems()
        {
            itemStatuses = GetItemStatuses();
            foreach (ProjectItemStatusData item in itemStatuses)
            {
                ProjectItemFileData someInfoOnTheFile = new ProjectItemFileData
                {
                    ClientTagName = client.Details.TagName,
                    ItemFileName = item.ItemName
                };
                // When the item's file is missing from the temp directory, the item is forced into
                // a full save, unless the Deleted branch above takes it first.
                bool flag = someInfoOnTheFile.ExistsInFileSystem(tempDir);
                if (item.ModStatus == ModificationStatus.Deleted && saveMode != SaveRequestDataMode.SaveDeleted)
                {
                    filesToDelete.Add(someInfoOnTheFile);
                }
                else if (item.ModStatus == ModificationStatus.Unmodified || !flag)
                {
                    itemsToSaveFully.Add(item);
                }
                else if (NeedsSave(item))
                {
                    itemsToSave.Add(item);
                }
            }
        }

        private IEnumerable<ProjectItemStatusData> GetItemStatuses()
        {
            // SaveDeleted asks for every item; any other mode asks only for modified items.
            ItemsGetMode getMode = (saveMode == SaveRequestDataMode.SaveDeleted) ? ItemsGetMode.AllItems : ItemsGetMode.ModifiedItems;
            ClientWorkElement clientWorkElement = new ClientWorkElement(this, client, new GetItemsStatusWorkRequest(client.Details.TagName, getMode));
            clientWorkElement.Run();
            // OfType drops any output that is not item status data.
            return clientWorkElement.OutputData.OfType<ProjectItemStatusData>();
        }

        /// <summary>
        /// Under SaveModified, only Modified items are saved. Under any other mode, every item not
        /// marked Deleted is saved.
        /// </summary>
        private bool NeedsSave(ProjectItemStatusData item)
        {
            if (saveMode == SaveRequestDataMode.SaveModified)
            {
                return item.ModStatus == ModificationStatus.Modified;
            }
            return item.ModStatus != ModificationStatus.Deleted;
        }
    }
}
