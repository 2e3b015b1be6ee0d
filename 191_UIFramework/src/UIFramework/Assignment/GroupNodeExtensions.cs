using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace UIFramework.Assignment
{
  /// <summary>
  /// Provides some extension methods to build the AssignGroups.
  /// </summary>
  internal static class GroupNodeExtensions
  {
    /// <summary>
    /// Recursively processes all child nodes.
    /// </summary>
    /// <param name="groupNode">The current <see cref="GroupNode">group node</see>.</param>
    /// <param name="controlGroup">an existing control group.</param>
    /// <param name="functionGroup">an existing function group.</param>
    public static void ProcessChildren(this GroupNode groupNode, ControlGroup controlGroup, FunctionGroup functionGroup)
    {
      PriroraAssert.Assert(groupNode != null, "groupNode != null");
      PriroraAssert.Assert(controlGroup != null, "controlGroup != null");
      PriroraAssert.Assert(functionGroup != null, "functionGroup != null");

      // Children are handled in connection order, so controls and functions are added to the
      // groups in that same order.
      foreach (AssignPathNode item in groupNode.Children)
      {
        Process(item, controlGroup, functionGroup);
      }
    }

    /// <summary>
    /// Processes the current node.
    /// </summary>
    /// <param name="node">The current <see cref="AssignPathNode">node</see>.</param>
    /// <param name="controlGroup">an existing control group.</param>
    /// <param name="functionGroup">an existing function group.</param>
    private static void Process(this AssignPathNode node, ControlGroup controlGroup, FunctionGroup functionGroup)
    {
      PriroraAssert.Assert(node != null, "node != null");
      PriroraAssert.Assert(controlGroup != null, "controlGroup != null");
      PriroraAssert.Assert(functionGroup != null, "functionGroup != null");

      // Nodes that are neither item nor group nodes are skipped without any error.
      var terminalNode = node as ItemNode;
      if (terminalNode != null)
      {
        terminalNode.Process(controlGroup, functionGroup);
      }
      else
      {
        var groupNode = node as GroupNode;
        if (groupNode != null)
        {
          groupNode.Process(controlGroup, functionGroup);
        }
      }
    }

    /// <summary>
    /// Processes the current <see cref="ItemNode"/> node.
    /// </summary>
    /// <param name="terminalNode">The current <see cref="ItemNode">item node.</see></param>
    /// <param name="controlGroup">an existing control group.</param>
    /// <param name="functionGroup">an existing function group.</param>
    private static void Process(this ItemNode terminalNode, ControlGroup controlGroup, FunctionGroup functionGroup)
    {
      PriroraAssert.Assert(terminalNode != null, "terminalNode != null");
      PriroraAssert.Assert(controlGroup != null, "controlGroup != null");
      PriroraAssert.Assert(functionGroup != null, "functionGroup != null");

      // Every item adds its control, even when it has no function identifier.
      controlGroup.AddControl(terminalNode.ControlId, null);
      // An item without a function still adds a placeholder identifier, so each function group
      // gets one entry per item in step with the control group.
      functionGroup.AddFunction(terminalNode.FunctionId ?? GroupBuilder.NoFunctionId);
    }

    /// <summary>
    /// Processes the current <see cref="GroupNode"/> node.
    /// </summary>
    /// <param name="groupNode">The current group <see cref="GroupNode">node.</see></param>
    /// <param name="parentControlGroup">an existing control group.</param>
    /// <param name="parentFunctionGroup">an existing function group.</param>
    private static void Process(this GroupNode groupNode, ControlGroup parentControlGroup, FunctionGroup parentFunctionGroup)
    {
      PriroraAssert.Assert(groupNode != null, "groupNode != null");
      PriroraAssert.Assert(parentControlGroup != null, "parentControlGroup != null");
      PriroraAssert.Assert(parentFunctionGroup != null, "parentFunctionGroup != null");

      // Each group node builds a fresh pair of groups; the control group is always local.
      var controlGroup = new ControlGroup(groupNode.ControlGroupId, AssignerControlLocation.Local);
      var functionGroup = new FunctionGroup(groupNode.FunctionGroupId);

      // Child groups are attached to the parents before their own children are filled, so the
      // parents hold them from the start.
      parentControlGroup.AddControlGroup(controlGroup);
      parentFunctionGroup.AddFunctionGroup(functionGroup, null);

      // Recursion continues one level deeper with the new groups as parents; the depth of the node
      // tree sets the depth of the call stack.
      groupNode.ProcessChildren(controlGroup, functionGroup);
    }
  }
}
