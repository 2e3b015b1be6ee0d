/*
 * Registers the overview screen's selection functions; it adds no control or function groups,
 * since those two builders are empty. BuildSelectionFunctions first makes two switch selection
 * groups in CheckCommand. One chooses among the input, output and tile views, and the other
 * chooses which kind of output is shown. It then makes three paging functions in
 * BatchBuildBookmark, one for each of those views.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.Functions;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class OverviewGroups : GroupBuilder
    {
        public OverviewGroups()
        {

        }

        protected override void BuildControlGroups()
        {

        }

        protected override void BuildFunctionGroups()
        {

        }

        protected override void BuildSelectionFunctions()
        {
            CheckCommand();
            BatchBuildBookmark();
        }

        private void CheckCommand()
        {
            var viewSelectors = new NamedSwitchSelectionGroup(NamedSwitchSelectionGroup.FunctionStorageType.ListOfFunctions, false);

            // Each call passes a function name, the default regularity with zero indices, and a
            // legend pair of a short text and a longer one. The flag after the legends is true
            // only for the first entry of the group.
            viewSelectors.AddSelectionFunction("SelectOverviewInputView", AssignerRegularity.Default, 0, 0, new[] { "In", "Inputs" }, true, default(LedColourType));
            viewSelectors.AddSelectionFunction("SelectOverviewOutputView", AssignerRegularity.Default, 0, 0, new[] { "Out", "Outputs" }, false, default(LedColourType));
            viewSelectors.AddSelectionFunction("SelectOverviewTileView", AssignerRegularity.Default, 0, 0, new[] { "Tile", "Tiles" }, false, default(LedColourType));

            var outputSelectors = new NamedSwitchSelectionGroup(NamedSwitchSelectionGroup.FunctionStorageType.ListOfFunctions, false);

            // Seven entries: all outputs, then one for each output kind from aux through VCA.
            // Again, only the first entry, DisplayOutputAll, gets true.
            outputSelectors.AddSelectionFunction("DisplayOutputAll", AssignerRegularity.Default, 0, 0, new[] { "All", "All Outputs" }, true, default(LedColourType));
            outputSelectors.AddSelectionFunction("DisplayOutputPerAux", AssignerRegularity.Default, 0, 0, new[] { "Aux", "Aux" }, false, default(LedColourType));
            outputSelectors.AddSelectionFunction("DisplayOutputPerMaster", AssignerRegularity.Default, 0, 0, new[] { "MST", "Master" }, false, default(LedColourType));
            outputSelectors.AddSelectionFunction("DisplayOutputPerMixMinus", AssignerRegularity.Default, 0, 0, new[] { "Mm", "Mix Minus" }, false, default(LedColourType));
            outputSelectors.AddSelectionFunction("DisplayOutputPerStem", AssignerRegularity.Default, 0, 0, new[] { "Stem", "Stem" }, false, default(LedColourType));
            outputSelectors.AddSelectionFunction("DisplayOutputPerTrackBus", AssignerRegularity.Default, 0, 0, new[] { "Trck", "Track" }, false, default(LedColourType));
            outputSelectors.AddSelectionFunction("DisplayOutputPerVca", AssignerRegularity.Default, 0, 0, new[] { "Vca", "Vca" }, false, default(LedColourType));
        }

        private void BatchBuildBookmark()
        {
            // These are constructed and not kept, and their names follow the same input, output,
            // tile order as the view selectors.
            new NumberInRangeFunction("PagingOverviewInputs", AssignerRegularity.Default);
            new NumberInRangeFunction("PagingOverviewOutputs", AssignerRegularity.Default);
            new NumberInRangeFunction("PagingOverviewTiles", AssignerRegularity.Default);
        }
    }
}
