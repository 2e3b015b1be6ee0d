using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    // Members of BayParamFunctionGroups that its other files call and no file of the first commit holds: the runs of
    // function group specifiers that the bay parameter pages are built and selected over, and the combined
    // select switch names of a fader parameter.
    public partial class BayParamFunctionGroups
    {
        /// <summary>The page sets a run of specifiers is made for (one array of runs each).</summary>
        private enum OperationId
        {
            PUBLISH,
            SAVE_CONFIG,
            DEPLOY_BAYSESSION,
            CHECKSUM_NODE,
            CLEAR_OPTIONS,
            EXIT_EMULATOR,
            DEPLOY_VIEW,
            DISPOSE_TEMPLATE,
            CHANGE_ASSISTANT,
            CONNECT_SOLUTION
        }

        /// <summary>A run repeated over this regularity is repeated over the run's own regularity.</summary>
        private const AssignerRegularity MP_GROUP = AssignerRegularity.NotSet;

        /// <summary>Runs start at the first regular.</summary>
        private const int ZONE_GROUP = 0;

        // The index of each run's groups: every bay parameter page of a path is a group at index 0 of the path.
        private const int SPEC_BOARD1_RANGE = 0;
        private const int SPEC_GENERIC_PENDING = 0;
        private const int SPEC_RECORD_END = 0;
        private const int SPEC_RECORD_END_SHIM = 0;
        private const int SPEC_GENERIC_READY = 0;
        private const int SPEC_PREVIEW_LAST = 0;
        private const int SPEC_GENERIC_DEPLOYMENT = 0;
        private const int SPEC_GENERIC_ACCESS = 0;

        // The last offset of a run (a negative one takes every regular): the runs of the paths' pages cover all of a
        // path's regulars.
        private const int RECORD_SIZING = -1;
        private const int SPEC_MP_RANGE = -1;

        /// <summary>
        /// The regularities that are properties rather than paths, whose pages are not built; none are. A run's
        /// last offset of Length - 1 takes every regular. (A property, so the static runs of the other files read it
        /// whatever order the files' static fields are set in.)
        /// </summary>
        private static AssignerRegularity[] SPEC_PROPERTY_REGULARITIES => System.Array.Empty<AssignerRegularity>();

        /// <summary>The regularities of the generic pages, none apart from the paths'; a run's last offset of Length - 1 takes every regular.</summary>
        private static AssignerRegularity[] SPEC_GENERIC_REGULARITIES => System.Array.Empty<AssignerRegularity>();

        private static SpecifierRun NewFunctionGroupSpecifier(AssignerRegularity regularity, OperationId operation, int firstRegularOffset, int index)
        {
            return new SpecifierRun(regularity, operation, firstRegularOffset, index);
        }

        /// <summary>
        /// A run of function group specifiers: the regulars of a regularity from an offset (of its first regular), at
        /// one index, for one page set.
        /// </summary>
        private sealed class SpecifierRun
        {
            private readonly AssignerRegularity regularity;
            private readonly int firstRegularOffset;
            private readonly int index;

            public SpecifierRun(AssignerRegularity regularity, OperationId operation, int firstRegularOffset, int index)
            {
                this.regularity = regularity;
                Operation = operation;
                this.firstRegularOffset = firstRegularOffset;
                this.index = index;
            }

            public OperationId Operation { get; }

            /// <summary>
            /// The run over a regularity's regulars (the run's own for MP_GROUP): from the run's first offset, every
            /// step-th regular, up to the last offset given (every regular for a negative one).
            /// </summary>
            public IEnumerable<FunctionGroupSpecifier> RepeatRange(AssignerRegularity over, int lastOffset, int step = 1)
            {
                AssignerRegularity runRegularity = over == MP_GROUP ? regularity : over;
                IEnumerable<int> regulars = AssignerRegularityHelper.AllRegulars(runRegularity).Skip(firstRegularOffset)
                    .Where((regular, offset) => offset % step == 0);
                if (lastOffset >= 0)
                {
                    regulars = regulars.Take(lastOffset / step + 1);
                }
                return regulars.Select(regular => new FunctionGroupSpecifier(runRegularity, regular, index));
            }

            /// <summary>The run over a regularity's regulars, up to the offset of the last of the regularities given.</summary>
            public IEnumerable<FunctionGroupSpecifier> RepeatRange(AssignerRegularity over, AssignerRegularity[] regularities)
            {
                return RepeatRange(over, regularities.Length - 1);
            }
        }

        /// <summary>
        /// The combined select switch of one fader parameter (captionSet, e.g. "FaderGain"): its select function on
        /// a Depth sub-page of the regular position given.
        /// </summary>
        private sealed class FaderParamSelectSwitch
        {
            public string captionSet;

            public NetworkFunctionId DeleteImage(int regularPosition)
            {
                return new NetworkFunctionId("SelectBayParam" + captionSet + "Group" + regularPosition,
                    AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0);
            }
        }
    }
}
