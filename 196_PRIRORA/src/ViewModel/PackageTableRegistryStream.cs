/*
 * Keeps a cached "Event Select" menu of TriggerEvent keys, one per event label reported by the
 * ConditionDesignerRegistryStream it owns. When that object signals new labels, the cache is
 * dropped and rootWindow is raised. The next read of EventSelectBranch rebuilds the menu from the
 * current labels. ClearStream must be called for the owned object to register its control and
 * start receiving labels.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;
using System;
using System.Collections.Generic;

namespace ViewModel
{
    class PackageTableRegistryStream : DriveLayoutRegistryStream
    {
        private readonly ConditionDesignerRegistryStream windowCount;
        private MenuListNode categoryList;
        /// <summary>
        /// Guards categoryList between the getter's lazy rebuild and the reset on a label change.
        /// </summary>
        private readonly object queryEnabled = new object();

        public event EventHandler rootWindow;

        public PackageTableRegistryStream()
        {
            windowCount = new ConditionDesignerRegistryStream();
            windowCount.currentWindow += LoadProcess;
        }

        /// <summary>
        /// Returns null while no labels have arrived, because DetachPciture leaves the list unset
        /// when the table is empty.
        /// </summary>
        public MenuListNode EventSelectBranch
        {
            get
            {
                lock (queryEnabled)
                {
                    if (categoryList == null)
                    {
                        DetachPciture();
                    }

                    return categoryList;
                }
            }
        }

        /// <summary>
        /// The cache is cleared before rootWindow fires, so a listener that reads EventSelectBranch
        /// gets a menu built from the new labels.
        /// </summary>
        private void LoadProcess(object valuesDisposed, EventArgs currentPath)
        {
            lock (queryEnabled) { categoryList = null; }

            BuildGroup();
        }

        public void ClearStream()
        {
            windowCount.ExtractDrive();
        }

        /// <summary>
        /// Public and takes no lock. A key whose regular matches a routing id is renamed in place;
        /// other labels get a new key whose regular is the routing id.
        /// </summary>
        public void DetachPciture()
        {
            var labels = windowCount.AllLabels;

            if (labels != null && labels.Count > 0)
            {
                if (categoryList == null)
                {
                    categoryList = HideVector("Event Select");
                }

                foreach (var label in labels)
                {
                    bool inserted = false;
                    var item = categoryList.FindMenuItemWithRegular(label.Key);
                    if (item != null)
                    {
                        item.DisplayName = label.Value;
                        inserted = true;
                    }

                    if (!inserted)
                    {
                        categoryList.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(label.Value, "TriggerEvent", AssignerRegularity.EventScratchPad, label.Key, 0, AssignerFunctionLocation.Up, false, label.Value)));
                    }
                }

                // The node returned by FragmentNodeItems, called with an empty list and 12,
                // replaces the list.
                categoryList = categoryList.FragmentNodeItems(new List<int>(), 12);
            }
        }

        private void BuildGroup()
        {
            rootWindow?.Invoke(this, EventArgs.Empty);
        }
    }
}
