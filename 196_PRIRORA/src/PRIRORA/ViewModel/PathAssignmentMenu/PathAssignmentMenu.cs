/*
 * Wraps each path assignment menu item in a menu list node labelled with the item's DisplayName,
 * and adds an extension method that visits every child of a node with the same regular number and
 * display name.
 */
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.PathAssignmentMenu {
    public static class Extension {
        public static void UpdatePathSelectDisplayName(this PathAssignmentMenuListNode branch, int regular, string displayName) {
            // Cast throws InvalidCastException if any child is not a PathAssignmentMenuListNode,
            // so every child of such a branch must be one.
            foreach (PathAssignmentMenuListNode child in branch.ReadOnlyChildren.Cast<PathAssignmentMenuListNode>()) {
                child.UpdatePathSelectDisplayName(regular, displayName);
            }
        }
    }
    public class PathAssignmentMenuListNode : MenuListNode {
        private readonly PathAssignmentMenuItem item;

        /// <summary>
        /// The label is read from item before the constructor body runs, so a null item throws
        /// here.
        /// </summary>
        public PathAssignmentMenuListNode(PathAssignmentMenuItem item) : base(item.DisplayName, "") {
            this.item = item;
        }

        public PathAssignmentMenuItem Item => item;
    }
}
