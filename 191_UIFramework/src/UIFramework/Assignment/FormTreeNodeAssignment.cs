/*
 * Mirrors a form tree into nested control groups and function groups, built side by side.
 * UncheckDockingPane walks the children of a group node (as enumerated by CopyActivity) and
 * dispatches each by runtime type. Terminal nodes add their control id and function id to the
 * current groups. Group nodes create a new pair of groups from their own ids, attach them to the
 * current parents, and recurse back through UncheckDockingPane, so each FormGroupNode adds one
 * level to both trees.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace  UIFramework.Assignment
{
    

    internal static class FormTreeNodeAssignment
    {
        /// <summary>
        /// Assigns all the <see cref="IAssignableObject"/>s in the specified group node, looking at
        /// the flags present in the <paramref name="controlGroup"/> and <paramref name="functionGroup"/>.
        /// </summary>
        /// <param name="groupNode">
        /// A group node.
        /// Can't be null.
        /// </param>
        /// <param name="controlGroup">
        /// The current control group.
        /// Can't be null.
        /// </param>
        /// <param name="functionGroup">
        /// The current function group.
        /// Can't be null.
        /// </param>
        public static void UncheckDockingPane(this FormGroupNode groupNode, 
            ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            PriroraAssert.Assert(groupNode != null, "groupNode != null");
            PriroraAssert.Assert(controlGroup != null, "controlGroup != null");
            PriroraAssert.Assert(functionGroup != null, "functionGroup != null");

            // Only the children are placed into the groups passed in; the caller supplies the
            // groups for this node itself, or Assign for a nested group creates them.
            foreach (var childNode in groupNode.CopyActivity)
            {
                Assign(childNode, controlGroup, functionGroup);
            }
        }

        private static void Assign(this FormTreeNode node, ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            PriroraAssert.Assert(node != null, "node != null");
            PriroraAssert.Assert(controlGroup != null, "controlGroup != null");
            PriroraAssert.Assert(functionGroup != null, "functionGroup != null");

            // Terminal nodes are tested first and return at once; a node that is neither a
            // FormTerminalNode nor a FormGroupNode is skipped without error.
            var terminalNode = node as FormTerminalNode;
            if (terminalNode != null)
            {
                Assign(terminalNode, controlGroup, functionGroup);
                return;
            }

            var groupNode = node as FormGroupNode;
            if (groupNode != null)
            {
                Assign(groupNode, controlGroup, functionGroup);
            }
        }

        private static void Assign(this FormTerminalNode terminalNode, 
                                            ControlGroup controlGroup, 
                                            FunctionGroup functionGroup)
        {
            PriroraAssert.Assert(terminalNode != null, "terminalNode != null");
            PriroraAssert.Assert(controlGroup != null, "controlGroup != null");
            PriroraAssert.Assert(functionGroup != null, "functionGroup != null");

            controlGroup.AddControl(terminalNode.ControlId);
            // A null function id becomes GroupBuilder.NoFunctionId, so every terminal node adds
            // exactly one control and one function entry.
            functionGroup.AddFunction(terminalNode.FunctionId ?? 
                                            GroupBuilder.NoFunctionId);
        }


        private static void Assign(this FormGroupNode groupNode,
                                            ControlGroup parentControlGroup,
                                            FunctionGroup parentFunctionGroup)
        {
            PriroraAssert.Assert(groupNode != null, "groupNode != null");
            PriroraAssert.Assert(parentControlGroup != null, "parentControlGroup != null");
            PriroraAssert.Assert(parentFunctionGroup != null, "parentFunctionGroup != null");

            // Create the groups for this node
            var cGroup = new ControlGroup(groupNode.ControlGroupId, AssignerControlLocation.None);
            // Each nested control group gets AssignerControlLocation.None, whatever the node
            // holds.
            var fGroup = new FunctionGroup(groupNode.FunctionGroupId);

            // Add the control group and function group
            parentControlGroup.AddControlGroup(cGroup);
            // Both new groups are attached to their parents before the recursion, so descendants
            // are added into groups that already sit in the tree.
            parentFunctionGroup.AddFunctionGroup(fGroup);

            // Recurse
            UncheckDockingPane(groupNode, cGroup, fGroup);
        }
    }
}
