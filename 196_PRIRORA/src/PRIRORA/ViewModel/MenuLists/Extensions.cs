/*
 * Recursively walks a menu tree from the given node, setting ContextDisplay on each function item
 * whose Regular equals the given value.
 */
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.MenuLists
{
  public static class Extensions
  {
    public static void UpdatePathSelectContextDisplay(this MenuListNode branch, int regular, string contextDisplay)
    {
      if (branch is FunctionMenuListNode)
      {

        var fn = (branch as FunctionMenuListNode).Item;

        if (fn.Regular == regular)
          fn.ContextDisplay = contextDisplay;
      }

      // Descends into the children of every node, not only function nodes, so matches at any depth
      // are updated.
      foreach (var child in branch.ReadOnlyChildren)
          UpdatePathSelectContextDisplay(child, regular, contextDisplay);
    }
  }
}
