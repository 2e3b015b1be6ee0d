/*
 * Root view model of the automation computer screen. The constructor creates redundancy icon
 * models for ranks 0 and 1, the quick control labels, a PartitionOptions sharing that labels
 * instance, and a status strip holding both redundancy models. It adds all five as children. Load
 * runs the base load, then loads the scoped children inside one cross-regularity scope with
 * regular 0, which is disposed afterwards. Making initial assignments asks the GroupManager
 * singleton to assign three control-group/function-group pairs: the automation screen's top level,
 * the status bar, and the application view controller root.
 */
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.BroadcastMainScreen.AssignerConfig;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace BroadcastAutomationMenu {
    class ToolbarService : SkeletonRootViewModel, IMakesInitialAssignments {
        private readonly StatusStripViewModel statusStripVm;
        private readonly QuickControlLabelsViewModel quickControlLabelsViewModel;
        private readonly PartitionOptions automationViewModel;

        public ToolbarService()
            : base(ScreenViewMenuRootItem.AutomationComputer) {

            RedundancyIconsViewModel redunRank0 = new RedundancyIconsViewModel(RedundancyRank.Rank0);
            RedundancyIconsViewModel redunRank1 = new RedundancyIconsViewModel(RedundancyRank.Rank1);

            // Arguments are evaluated left to right, so quickControlLabelsViewModel is set before
            // QuickControlLabels is read for PartitionOptions. Moving the PartitionOptions
            // argument earlier would pass it null.
            AddChildren(redunRank0, redunRank1, quickControlLabelsViewModel = new QuickControlLabelsViewModel(),
                automationViewModel = new PartitionOptions(QuickControlLabels),
                statusStripVm = new StatusStripViewModel {
                    RedundancyIconsT1 = redunRank0, RedundancyIconsT2 = redunRank1
                });
        }

        public StatusStripViewModel StatusStrip {
            get { return statusStripVm; }
        }

        public QuickControlLabelsViewModel QuickControlLabels {
            get { return quickControlLabelsViewModel; }
        }

        public PartitionOptions AutomationViewModel {
            get { return automationViewModel; }
        }

        public override void Load() {
            base.Load();
            // The using block disposes the scope once every scoped child has loaded, including
            // when loading throws.
            using (AssignerScope scope = new AssignerScope {Regularity = AssignerRegularity.CrossRegularity, Regular = 0}) {
                LoadAllScopedChildren(scope);
            }
        }

        void IMakesInitialAssignments.MakeInitialAssignments() {
            Singleton<GroupManager>.Instance.Assign(AutomationScreenGroups.TopLevelControlGroupId,
                AutomationScreenGroups.TopLevelFunctionGroupId);
            // The status bar's control group is cross-regularity with regular 0, matching the
            // status bar's initialisation in CreateGui. Its function group is global.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("StatusBarControls", AssignerRegularity.CrossRegularity, 0, 0),
                new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Global, 0, 0));
            Singleton<GroupManager>.Instance.Assign(ApplicationViewControllerGroups.RootControlGroupId,
                ApplicationViewControllerGroups.RootFunctionGroupId);
        }
    }
}
