/*
 * Applies selection rules to routing query result lists through ListSelectionChange.
 * UncheckDockingPane reports whether the selected parent item is a serial arrangement with more
 * than one child domain. DeleteImage and ResolveTreeNode trim the target list's selections once
 * more than two items are selected. Trimming keeps newly added items and items whose innermost
 * address equals the server address.
 */
using System.Linq;
using PRIRORA.IONet;
using IODevice = PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Routing.ViewModels
{
  /// <summary>
  /// </summary>
  internal static class ListSelectionChangeExtensions
  {
    /// <summary>
    /// </summary>
    /// <param name="selectionsOperation"></param>
    /// <returns></returns>
    public static bool UncheckDockingPane(this ListSelectionChange<PRIRORA.Routing.ViewModels.RoutingQueryResultViewModel> selectionsOperation)
    {
      PriroraAssert.Assert(selectionsOperation != null, "selectionsOperation != null");
      // The top list has no parent to inspect, so the result is false.
      if (selectionsOperation.TargetListHasParent == false)
      {
        return false;
      }
      // Only the first selected item of the parent list is considered. With none selected, the
      // result is false.
      var parent = selectionsOperation.ParentList.FirstOrDefault(vm => vm.IsSelected);
      if (parent == null)
      {
        return false;
      }
      if (parent.MostNestedWrappedQueryResult.ArrangementOfNested != IODevice.Arrangement.Serial)
      {
        return false;
      }
      var childDomains = parent.ChildDomains;
      // More than one child is required. For example, a serial parent with 2 children gives true,
      // and one with 1 child gives false.
      return childDomains != null && childDomains.Count > 1;
    }

    /// <summary>
    /// </summary>
    /// <param name="selectionsOperation"></param>
    /// <param name="serverAddress"></param>
    public static void DeleteImage(this ListSelectionChange<PRIRORA.Routing.ViewModels.RoutingQueryResultViewModel> selectionsOperation, Address serverAddress)
    {
      PriroraAssert.Assert(selectionsOperation != null, "selectionsOperation != null");
      // Trimming starts only above two selections. For example, 3 selected items trigger it and 2
      // do not.
      if (selectionsOperation.TargetList.Count(result => result.IsSelected) > 2)
      {
        selectionsOperation.ResolveTreeNode(serverAddress);
      }
    }

    /// <summary>
    /// </summary>
    /// <param name="selectionsOperation"></param>
    /// <param name="serverAddress"></param>
    public static void ResolveTreeNode(this ListSelectionChange<PRIRORA.Routing.ViewModels.RoutingQueryResultViewModel> selectionsOperation, Address serverAddress)
    {
      PriroraAssert.Assert(selectionsOperation != null, "selectionsOperation != null");
      // Deselects every selected item that was not added in this change and whose innermost
      // address differs from serverAddress.
      var selections = selectionsOperation.TargetList.Where(result => result.IsSelected).Where(result => !selectionsOperation.ExitPage(result)).Where(result => !result.MostNestedWrappedQueryResult.Address.Equals(serverAddress));
      foreach (var selection in selections)
      {
        selection.IsSelected = false;
      }
    }
  }
}
