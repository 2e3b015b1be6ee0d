using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// Holds the "Event Select" branch built from user event labels and rebuilds it when the labels
    /// change.
    /// </summary>
    internal class EventSelectMenuBuilder : MenuBuilderBase
    {
        private readonly EventUserKeyLabels dataCount;
        private PRIRORA.UIFramework.MenuListNode wrapperInstance;
        private readonly object namesToken = new object();

        public EventSelectMenuBuilder()
        {
            dataCount = new EventUserKeyLabels();
            // A label change drops the cached branch and raises generatorCollection; the rebuild
            // waits until EventSelectBranch is next read.
            dataCount.generatorID += SplitRegistry;
        }

        public PRIRORA.UIFramework.MenuListNode EventSelectBranch
        {
            // The branch is built lazily under the lock. If no labels exist yet it stays null and
            // null is returned.
            get { lock (namesToken) { if (wrapperInstance == null) { CheckPciture(); } return wrapperInstance; } }
        }

        private void SplitRegistry(object captionSet, EventArgs urlInitialized)
        {
            // This reset runs on the event thread under namesToken.
            lock (namesToken) { wrapperInstance = null; }
            SearchClient();
        }

        public void CheckTemplate()
        {
            dataCount.PublishQueue();
        }

        public void CheckPciture()
        {
            var newLabels = dataCount.AllLabels;
            if (newLabels != null && newLabels.Count > 0)
            {
                if (wrapperInstance == null)
                {
                    wrapperInstance = NavigateBuilder(caption: "Event Select");
                }
                foreach (var labelKeyValue in newLabels)
                {
                    bool found = false;
                    {
                        // Existing items are found by routing id and only renamed. Ids no longer
                        // present are never removed here.
                        var existingItem = wrapperInstance.FindMenuItemWithRegular(labelKeyValue.Key);
                        if (existingItem != null)
                        {
                            existingItem.DisplayName = labelKeyValue.Value;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        wrapperInstance.AddChild(
                            new FunctionMenuListNode(new SoftKeyFunctionMenuItem(displayName: labelKeyValue.Value, 
                            fnName: "TriggerEvent", assignerRegularity: AssignerRegularity.EventManagerUserKey, 
                            regular: labelKeyValue.Key, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, 
                            hideFromEzUi: false, shorthandName: labelKeyValue.Value)));
                    }
                }
                // The result replaces the branch, splitting its items into pages of at most 12.
                wrapperInstance = wrapperInstance.FragmentNodeItems(new List<int>(), 12);
            }
        }

        public event EventHandler generatorCollection;
        private void SearchClient()
        {
            EventHandler handler = generatorCollection; if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
