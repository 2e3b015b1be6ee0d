/*
 * Extension methods that walk a MenuListNode tree depth first to collect function items, count
 * entries, search by regular number or by predicate, clear selections and set the enabled state of
 * leaves. FragmentNodeItems reshapes a tree: it wraps an over-long child list in numbered folders,
 * using RecursiveCount to number the ranges and an optional lookup to turn positions into display
 * numbers. FindAndSelectMenuItem marks a match and its ancestors but leaves other selections set,
 * so clearing with RemoveSelections first leaves a single selected path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.Severity;
using ViewModel;

namespace PRIRORA.ViewModel.MenuLists
{
    public static class MenuListExtensions
    {
        /// <summary>
        /// Used only to report a failure while building the display number lookup.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MenuListExtensions");

        /// <summary>
        /// Pre-order and lazy: a node's own item comes before its children's items, and the
        /// recursion runs only as the caller enumerates. Items with an empty name and non-function
        /// nodes yield nothing, but their children are still searched.
        /// </summary>
        public static IEnumerable<SoftKeyFunctionMenuItem> ExtractItems(this IEnumerable<MenuListNode> nodes)
        {
            foreach (var node in nodes)
            {
                if (node is FunctionMenuListNode functionNode && functionNode.Item != null && functionNode.Item.Name != string.Empty)
                    yield return functionNode.Item;

                if (node.ReadOnlyChildren.Count == 0)
                    continue;

                foreach (var item in node.ReadOnlyChildren.ExtractItems())
                    yield return item;
            }
        }


        /// <summary>
        /// Returns the node unchanged when it has at most maxItems children; otherwise it returns a
        /// new root whose children are folders. Each pass groups the current children into folders
        /// of up to maxItems, and if there are still too many folders the next pass groups them
        /// again. With maxItems 12 and 30 children the folders read 1 to 12, 13 to 24 and 25 to 30,
        /// and the loop stops at three children.
        /// </summary>
        public static MenuListNode FragmentNodeItems(this MenuListNode node, IReadOnlyList<int> displayNodesList, int maxItems = 12)
        {

            int depth = 0;
            // Maps 1-based entry positions to display numbers; when null, labels show the
            // positions.
            Dictionary<int,int> displayNumberLookup = displayNodesList == null ? null : CreateNodeNumberToDisplayNumberDictionary(displayNodesList);
            
            while (node.ReadOnlyChildren.Count > maxItems)
            {
                // Each new level keeps the title of the level it replaces.
                var subMenu = global::ViewModel.MenuBuilderBase.NavigateBuilder(node.DisplayString);
                                                                                                 
                MenuListNode folder = null;
                int displayNumber = 0;
                int folderNodeCount = 0;
                
                
                
                foreach (var child in node.ReadOnlyChildren)
                {
                    if (folder == null)
                    {
                        folder = global::ViewModel.MenuBuilderBase.NavigateBuilder("Folder");
                        folderNodeCount = 0;
                        subMenu.AddChild(folder);
                    }

                    folder.AddChild(child);

                    // depth rises each pass, so a folder from the previous pass counts the entries
                    // it holds instead of 1: on the second pass a full folder adds 12.
                    var count = child.RecursiveCount(depth);

                    folderNodeCount += count;
                    displayNumber += count; // includes empty entries

                    if (folder.ReadOnlyChildren.Count >= maxItems)
                    {
                        // The range covers the positions just added: with displayNumber 24 and
                        // folderNodeCount 12 it is 13 to 24. Typed folders also copy the label to
                        // their item so both names agree.
                        folder.DisplayString = FormatDisplayRange(displayNumber - folderNodeCount + 1, displayNumber, displayNumberLookup);
                        if (folder is FunctionMenuListNode)
                            ((FunctionMenuListNode)folder).Item.DisplayName = folder.DisplayString;
                        if (folder is ViewModel.PathAssignmentMenu.PathAssignmentMenuListNode)
                            ((ViewModel.PathAssignmentMenu.PathAssignmentMenuListNode)folder).Item.DisplayName = folder.DisplayString;

                        folder = null;
                    }
                }

                // A last, partly filled folder is labelled the same way.
                if (folder != null)
                {
                    folder.DisplayString = FormatDisplayRange(displayNumber - folderNodeCount + 1, displayNumber, displayNumberLookup);
                    if (folder is FunctionMenuListNode)
                        ((FunctionMenuListNode)folder).Item.DisplayName = folder.DisplayString;
                    if (folder is ViewModel.PathAssignmentMenu.PathAssignmentMenuListNode)
                        ((ViewModel.PathAssignmentMenu.PathAssignmentMenuListNode)folder).Item.DisplayName = folder.DisplayString;
                }


                node = subMenu;
                

                depth++;

            }
            return node;
        }

        /// <summary>
        /// Each end is replaced by its lookup value when there is one; otherwise the raw position
        /// is printed.
        /// </summary>
        private static string FormatDisplayRange(int first, int last, Dictionary<int, int> displayNumberLookup)
        {
            int firstDisplay;
            if (displayNumberLookup == null || !displayNumberLookup.TryGetValue(first, out firstDisplay))
                firstDisplay = first;
            int lastDisplay;
            if (displayNumberLookup == null || !displayNumberLookup.TryGetValue(last, out lastDisplay))
                lastDisplay = last;

            return firstDisplay.ToString() + " to " + lastDisplay.ToString();
        }

        private static Dictionary<int, int> CreateNodeNumberToDisplayNumberDictionary(IReadOnlyList<int> displayNodesList)
        {
            try
            {
                var nodeNumber = 1;
                // Keys are each element's 1-based index and values the element: [5, 9, 14] gives
                // {1:5, 2:9, 3:14}, so positions 1 to 3 read 5 to 14.
                return displayNodesList.ToDictionary(x => nodeNumber++);
            }
            catch (Exception ex)
            {
                // On any failure an empty lookup is returned, so labels fall back to raw positions
                // instead of the fragmenting failing.
                trace.TraceEvent(TraceEventType.Error, 0, "CreateNodeNumberToDisplayNumberDictionary threw {0}", ex);
                return new Dictionary<int, int>();
            }
        }

        /// <param name="depth">-1 for unlimited depth, 0 to recurse only this nodes entries, greater than 0 for that depth</param>
        public static int RecursiveCount(this MenuListNode node, int depth = -1)
        {
            if (node == null)
                return 0;
            // Leaves count as 1, and so does any node once depth reaches 0. A negative depth
            // passes down unchanged and counts every leaf: two leaves plus a submenu of three
            // leaves gives 5.
            if (!node.HasSubMenu || depth == 0)
                return 1;

            int count = 0;
            foreach (var child in node.ReadOnlyChildren)
                count += RecursiveCount(child, depth > 0 ? depth - 1 : depth);
            return count;
        }

        public static SoftKeyFunctionMenuItem FindMenuItemWithRegular(this MenuListNode node, int regular)
        {
            // Depth first, checking the node before its children; returns the first match or null.
            if (node == null)
                return null;
            var f = node as FunctionMenuListNode;
            if (f != null && f.Item != null && f.Item.Regular == regular)
                return f.Item;

            foreach (var child in node.ReadOnlyChildren)
            {
                var item = FindMenuItemWithRegular(child, regular);
                if (item != null)
                    return item;
            }
            return null;
        }

        public static void RemoveSelections(this MenuListNode node)
        {
            if (node == null)
                return;

            node.IsSelected = false;
            if (node.HasSubMenu)
            {
                foreach (var child in node.ReadOnlyChildren)
                    RemoveSelections(child);
            }
        }

        public static bool FindAndSelectMenuItem(this MenuListNode node, Func<MenuListNode, bool> findPredicate)
        {
            if (node == null)
                return false;

            // Stops at the first match in pre-order; selections set before the call are not
            // cleared.
            if (findPredicate(node))
            {
                node.IsSelected = true;
                return true;
            }

            if (node.HasSubMenu)
            {
                foreach (var child in node.ReadOnlyChildren)
                {
                    if (FindAndSelectMenuItem(child, findPredicate))
                    {
                        // Each ancestor is marked on the way back up, so the whole path to the
                        // match ends up selected.
                        node.IsSelected = true;
                        return true;
                    }
                }
            }

            return false;
        }

        // find first match
        public static bool FindAndSelectFunction(this MenuListNode node, NetworkFunctionId targetFunction)
        {
            return node.FindAndSelectMenuItem(n =>
            {
                if (n is FunctionMenuListNode f)
                {
                    // A null target matches the first function whose Regularity is zero.
                    if (targetFunction == null && (int)f.Item.Regularity == 0) // match zero regular zero desk
                        return true;
                    if (f.Item.GetFunctionId().Equals(targetFunction))
                        return true;
                }
                return false;
            });
        }


        public static void EnableMenuItemAtLowestLevel(this MenuListNode node, bool enable)
        {
            if (node == null)
                return;
            // Only leaves get IsEnabled set; nodes with a submenu keep their own value.
            if (node.HasSubMenu)
            {
                foreach (var child in node.ReadOnlyChildren)
                    EnableMenuItemAtLowestLevel(child, enable);
            }
            else
                node.IsEnabled = enable;
        }

    }
}
