/*
 * Builds assigner control and function groups under the group name PathBayControls. Each of the
 * four overridden GroupBuilder hooks hands its work to helpers of this class: control building
 * calls DeployClient once per channel-view control location, and function, selection and helper
 * building go through DeleteControl, UnregisterControl, AddPage and QuoteWindow. Group ids share
 * the Dsp regularity and the regular value 1. The static tables list five source regularities,
 * with an integer for each.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using System.Collections.Generic;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class BayGroups : GroupBuilder
    {
        public const string PathBayControlGroupName = "PathBayControls";
        public const string PathBayFunctionGroupName = "PathBayFunctions";

        /// <summary>
        /// This static initializer reads ControlsRegularity and ControlsRegular, which are declared
        /// further down. That works only because both are const and their values are compiled in;
        /// as static readonly fields they would still hold defaults when this runs.
        /// </summary>
        private static readonly ControlGroupId sessionHandle =
            new ControlGroupId(PathBayControlGroupName, ControlsRegularity, ControlsRegular);
        /// <summary>
        /// Every access returns the same shared instance.
        /// </summary>
        public static ControlGroupId PathBayControlGroupId
        {
            get { return sessionHandle; }
        }

        public const AssignerRegularity ControlsRegularity = AssignerRegularity.Dsp;
        public const int ControlsRegular = 1;

        #region Overrides

        protected override void BuildControlGroups()
        {
            // One control group is deployed per location, in the order the helper yields them.
            // With no locations, no groups are built.
            foreach (var loc in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                DeployClient(loc);
            }
        }

        protected override void BuildFunctionGroups()
        {
            DeleteControl();
        }

        protected override void BuildSelectionFunctions()
        {
            UnregisterControl();
        }

        protected override void BuildHelperFunctions()
        {
            AddPage();
            QuoteWindow();
        }

        #endregion Overrides

        private const int rootLog = 4;
        private const int namesPosition = 12;
        private const int idCollection = 16;
        private FunctionId fontPosition;

        private static FunctionGroup nodeInitialized;

        private static FunctionGroup uriToken;

        private static FunctionGroup managerCount;

        private static FunctionGroup previousHandler;

        /// <summary>
        /// Held per instance, unlike the static function groups, and keyed by regularity, so each
        /// regularity has at most one paging function.
        /// </summary>
        private readonly Dictionary<AssignerRegularity, PagingFunction> dataMap = new Dictionary<AssignerRegularity, PagingFunction>();

        
        /// <summary>
        /// The index defaults to 0, so BatchBuildPane("PathBayControls") gives an id with the same
        /// name, regularity and regular value as sessionHandle, plus an explicit index.
        /// </summary>
        private ControlGroupId BatchBuildPane(string groupName, int index = 0)
        {
            return new ControlGroupId(groupName, ControlsRegularity, ControlsRegular, index);
        }

        /// <summary>
        /// The keys of optionsInstance match these five entries one to one, so a lookup for any of
        /// them finds a value.
        /// </summary>
        private static readonly AssignerRegularity[] wrapperInstance =
       {
                AssignerRegularity.Track, AssignerRegularity.TrackBusFeedback, AssignerRegularity.EmbeddedOutput, AssignerRegularity.AudioMonitor, AssignerRegularity.Interface
            };

        private static readonly Dictionary<AssignerRegularity, int> optionsInstance = new Dictionary<AssignerRegularity, int>
            {
                {AssignerRegularity.Track, 32},
                {AssignerRegularity.TrackBusFeedback, 64},
                {AssignerRegularity.EmbeddedOutput, 16},
                {AssignerRegularity.AudioMonitor, 48},
                {AssignerRegularity.Interface, 32}
            };


        private static readonly Dictionary<int, FunctionPanelLabelAdaptor> urlList = new Dictionary<int, FunctionPanelLabelAdaptor>();


        /// <summary>
        /// Returns true only when the target is in one of five categories and the source routes to
        /// that same category. For example, an aux target with a source that routes to auxes gives
        /// true, while a target in none of the categories always gives false. Every routing check
        /// receives false as its second argument.
        /// </summary>
        private bool IncreaseAddin(AssignerRegularity sourceRegularity, AssignerRegularity targetRegularity)
        {
            return (PathRegularityConfig.IsAux(targetRegularity) && PathRegularityConfig.RoutesToAuxes(sourceRegularity, false)) ||
                   (PathRegularityConfig.IsStem(targetRegularity) && PathRegularityConfig.RoutesToStems(sourceRegularity, false)) ||
                   (PathRegularityConfig.IsMaster(targetRegularity) && PathRegularityConfig.RoutesToMasters(sourceRegularity, false)) ||
                   (PathRegularityConfig.IsMixMinus(targetRegularity) && PathRegularityConfig.RoutesToMixMinuses(sourceRegularity, false)) ||
                   (PathRegularityConfig.IsTrackBus(targetRegularity) && PathRegularityConfig.RoutesToTrackBusses(sourceRegularity, false));
        }
    }
}
