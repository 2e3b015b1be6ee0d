/*
 * Builds labels for the paging buttons of an overview screen, either as plain page numbers or as
 * item ranges. CreatePagingButtons pairs each page number in a range with the label that
 * GetPageButtonContentStr produces for it.
 */
using System.Linq;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace PRIRORA.GUIUtils {
  public static class OverviewGuiUtils {
    // ReSharper disable once InconsistentNaming
    public enum OverviewScreenPageFormat {
      Item, Page
    }

    // ReSharper disable once InconsistentNaming
    // ReSharper disable once UnusedMember.Global
    public enum OverviewScreenViewOptions {
      OverviewNoPadding,
      Inputs,
      Outputs,
      Tiles,
      RemoteTiles
    }

    // ReSharper disable once UnusedMethodReturnValue.Global
    public static TupleList<int, string> CreatePagingButtons(int minPageNumber, int maxPageNumber
                                                             , OverviewScreenPageFormat format
                                                             , int? itemsPerPage = null) {
      var buttons = new TupleList<int, string>();
      // The count is max minus min plus one, so 1 to 3 gives pages 1, 2 and 3; a max one below min
      // gives an empty list.
      foreach (var p in Enumerable.Range(minPageNumber, (maxPageNumber - minPageNumber) + 1)) {
        buttons.Add(p, GetPageButtonContentStr(p, format, itemsPerPage));
      }

      return buttons;
    }

    public static string GetPageButtonContentStr(int pageNum, OverviewScreenPageFormat format
                                                 , int? numItemsPerPage = null) {
      if (format == OverviewScreenPageFormat.Item && numItemsPerPage != null) {
        // Pages are 1-based: with 10 per page, page 2 covers items 11 to 20. The label is "11-20"
        // with a zero-width space after the hyphen, so it may wrap there.
        var itemStart = ((pageNum - 1)*numItemsPerPage) + 1;
        var itemEnd = pageNum*numItemsPerPage;
        return itemStart + "-\u200B" + itemEnd;
      }

      // Item format without a per-page count is not handled above and falls through to the empty
      // label below.
      if (format == OverviewScreenPageFormat.Page) {
        return pageNum.ToString();
      }

      /* Only Item and Page currently supported */
      return "";
    }
  }
}
