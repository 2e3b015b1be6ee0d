/*
 * Root view model of the effects menu screen: the constructor creates its child view models and
 * wires some into others, Load builds their assigner controls, and MakeInitialAssignments pairs
 * control groups with function groups. The status strip shares the two redundancy icon models that
 * are also added as children, and the effects view model is given the quick control labels model.
 * Load builds the controls under names such as "DrivespaceControl" and "FollowDetailButton", which
 * SurfaceGroupBuilder lists in its control groups.
 */
using PRIRORA.AccessControl;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace BroadcastEffectsMenu
{
    internal sealed class EffectsMenuDataRoot 
        : PRIRORA.ApplicationViewController.ApplicationIncludes.SkeletonRootViewModel
        , IMakesInitialAssignments
    {
        public EffectsMenuDataRoot() : base(ScreenViewMenuRootItem.Effects)
        {
            // There is one icon model per rank, Main and Backup, and each is added as a child and
            // also handed to the status strip as its T1 or T2 icons.
            var redundancyIconsT1 = new RedundancyIconsViewModel(RedundancyRank.Main);
            var redundancyIconsT2 = new RedundancyIconsViewModel(RedundancyRank.Backup);
            // C# evaluates arguments left to right, so quickControlLabels is assigned before the
            // QuickControlLabels getter is read for the effects model; moving that argument later
            // would pass null.
            AddChildren(
                redundancyIconsT1,
                redundancyIconsT2,
                statusStrip = new StatusStripViewModel()
                {
                    RedundancyIconsT1 = redundancyIconsT1,
                    RedundancyIconsT2 = redundancyIconsT2
                },
                quickControlLabels = new QuickControlLabelsViewModel(),
                effects = new BroadcastEffectsViewModel(QuickControlLabels),
                SystemDriveSpaceViewModel.Instance,
                followDetail = new LedSwitchAssignerControlViewModel(),
                AccessControlClient.TheInstance);
        }

        /// <summary>
        /// These getters return readonly fields that are set only in the constructor, so they
        /// cannot be reassigned after construction.
        /// </summary>
        public StatusStripViewModel StatusStrip { get { return statusStrip; } }
        public BroadcastEffectsViewModel Effects { get { return effects; } }
        public LedSwitchAssignerControlViewModel FollowDetail { get { return followDetail; } }
        public QuickControlLabelsViewModel QuickControlLabels { get { return quickControlLabels; } }

        /// <summary>
        /// The base load runs first, and then every assigner control is built within one Continuous
        /// scope at regular 0.
        /// </summary>
        public override void Load()
        {
            base.Load();

            using (var assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.Continuous,
                Regular = 0,
            })
            {
                // Children load first inside the scope, and only then are the drive space and
                // follow detail controls built, so all of them share the one scope before it is
                // disposed.
                LoadAllScopedChildren(assignerScope);
                ((AssignerControlBuilderViewModel)SystemDriveSpaceViewModel.Instance).BuildAssignerControl(assignerScope, "DrivespaceControl");
                assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>()
                {
                    { FollowDetail, "FollowDetailButton" }
                });
            }
        }

        /// <summary>
        /// Because the interface is implemented explicitly, this method can only be called through
        /// an IMakesInitialAssignments reference. It makes three pairings, each linking one control
        /// group to one function group.
        /// </summary>
        void IMakesInitialAssignments.MakeInitialAssignments()
        {
            // The status bar functions use Monitoring while their controls use Continuous.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous, 0, 0), 
                new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0));

            // These ids are SurfaceGroupBuilder's static fields, so this pairing refers to the
            // groups that builder creates when EffectsMenuGroups.UncheckDockingPane runs it.
            Singleton<GroupManager>.Instance.Assign(
                SurfaceGroupBuilder.SurfaceControlGroupId, 
                SurfaceGroupBuilder.SurfaceFunctionGroupId);

            Singleton<GroupManager>.Instance.Assign(
                PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootControlGroupId,
                PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootFunctionGroupId);


        }


        private readonly StatusStripViewModel statusStrip;
        private readonly BroadcastEffectsViewModel effects;
        private readonly LedSwitchAssignerControlViewModel followDetail;
        private readonly QuickControlLabelsViewModel quickControlLabels;
    }
}
