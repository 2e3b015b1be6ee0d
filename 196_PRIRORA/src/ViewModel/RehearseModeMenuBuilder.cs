using System.Globalization;
using PRIRORA.ViewModel.MenuLists;
using Options;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using System.Linq;
using AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity;

namespace ViewModel
{
  /// <summary>
  /// Builds the "Rehearse Mode" soft-key menu. The entries it contains depend on the console
  /// options.
  /// </summary>
  sealed class RehearseModeMenuBuilder : MenuBuilderBase
  {
    /// <summary>
    /// The number of per-recorder rehearse entries, which are labelled 1 to 8.
    /// </summary>
    const int activeLine = 8;
    const AssignerRegularity previousQuery = AssignerRegularity.RecorderControlCue;
    const AssignerFunctionLocation rootId = AssignerFunctionLocation.SoftKey2;
    const string rootQuery = "RecorderSlotRehearseEngaged";

    public RehearseModeMenuBuilder()
    {
    }

    /// <summary>
    /// Each option adds its own block of entries. With neither option set, the menu has no
    /// children.
    /// </summary>
    public static MenuListNode OpenVector()
    {
      var captionSet = NavigateBuilder("Rehearse Mode");
      if (Options.Options.HasPerRecorderRehearseMode)
      {
        captionSet.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
          "Global",
          "PressHold.GlobalRehearseMode",
          previousQuery)));

        // Creates one entry per recorder slot. Slot n has the label "n" and passes n as the fifth
        // constructor argument.
        foreach (var regular in Enumerable.Range(1, activeLine).Select(DeployIcon))
          captionSet.AddChild(new FunctionMenuListNode(regular));
      }

      if (Options.Options.HasGlobalRecordReturnInSwitching)
      {
        captionSet.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
            "Global Reh Enabled", "PressHold.RehearseMode", previousQuery)));

        // Adds four fixed rehearse groups, "Reh Group 1 Enabled" to "Reh Group 4 Enabled", with
        // matching function names.
        for (int i = 1; i <= 4; ++i)
        {
          captionSet.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
              $"Reh Group {i} Enabled", $"PressHold.RehearseGroup{i}", previousQuery)));
        }
      }

      return captionSet;
    }

    static SoftKeyFunctionMenuItem DeployIcon(int captionSet)
    {
      return InsertToolbar(captionSet.ToString(CultureInfo.InvariantCulture), rootQuery, captionSet);
    }

    /// <summary>
    /// Every item uses the recorder cue regularity with path 0 and SoftKey2. Only the label, the
    /// function name and the fifth argument change.
    /// </summary>
    static SoftKeyFunctionMenuItem InsertToolbar(string captionSet, string urlInitialized, int generatorID = 0)
    {
      return new SoftKeyFunctionMenuItem(captionSet, urlInitialized, previousQuery,
                                         0, generatorID, rootId);
    }
  }
}
