/*
 * Builds the view model tree behind the automation menu window and handles its loading and initial
 * group assignments. The constructor creates the child view models and wires the shared ones
 * together. Load loads the scoped children inside an active assigner scope, and
 * MakeInitialAssignments assigns the control and function groups the screen needs. App later sets
 * an instance as the window's DataContext.
 */
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusStrip.Controls;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using Redundancy = PRIRORA.NetworkTypes.Redundancy;

namespace BroadcastAutomationMenu
{
    internal class AutomationMenuDataRoot : SkeletonRootViewModel, IMakesInitialAssignments
    {
        private readonly StatusStripViewModel _statusStrip;
        private readonly QuickControlLabelsViewModel _quickControlLabels;
        private readonly AutomationMenuViewModel _automationViewModel;

        public AutomationMenuDataRoot() : base(ScreenViewMenuRootItem.Automation)
        {
            RedundancyIconsViewModel redundancyIconsMain;
            RedundancyIconsViewModel redundancyIconsBackup;

            // Arguments are evaluated left to right, so _quickControlLabels is assigned before
            // QuickControlLabels is read for AutomationMenuViewModel; moving that argument earlier
            // would pass null. The status strip reuses the same two redundancy icon instances that
            // are added as children.
            AddChildren(
                redundancyIconsMain = new RedundancyIconsViewModel(Redundancy.RedundancyRank.Main),
                redundancyIconsBackup = new RedundancyIconsViewModel(Redundancy.RedundancyRank.Backup),
                _quickControlLabels = new QuickControlLabelsViewModel(),
                _automationViewModel = new AutomationMenuViewModel(QuickControlLabels),
                _statusStrip = new StatusStripViewModel
                {
                    RedundancyIconsT1 = redundancyIconsMain,
                    RedundancyIconsT2 = redundancyIconsBackup
                }
            );
        }
        
        public StatusStripViewModel StatusStrip => _statusStrip;
        public QuickControlLabelsViewModel QuickControlLabels => _quickControlLabels;
        public AutomationMenuViewModel AutomationViewModel => _automationViewModel;

        public override void Load()
        {
            base.Load();
            // base.Load runs first. The scope is Active with Regular 0 and is disposed as soon as
            // the scoped children have loaded.
            using (var scope = new AssignerScope {Regularity = AssignerRegularity.Active, Regular = 0})
            {
                // ReSharper disable once RedundantBaseQualifier
                base.LoadAllScopedChildren(scope);
            }
        }

        /// <summary>
        /// Explicit implementation, so it can only be reached through IMakesInitialAssignments, as
        /// in App's PerformTreeAction call. Three control/function group pairs are assigned in
        /// order: the automation screen's top level, the status bar groups (controls Active,
        /// functions Monitoring) and the application view controller root.
        /// </summary>
        void IMakesInitialAssignments.MakeInitialAssignments()
        {
            PRIRORA.UtilsLib.Singleton<GroupManager>.Instance.Assign(
                PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.AutomationScreenGroups.TopLevelControlGroupId, 
                PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.AutomationScreenGroups.TopLevelFunctionGroupId);

            PRIRORA.UtilsLib.Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("StatusBarControls", AssignerRegularity.Active, 0, 0),
                new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0));

            PRIRORA.UtilsLib.Singleton<GroupManager>.Instance.Assign(
                ApplicationViewControllerGroups.RootControlGroupId,
                ApplicationViewControllerGroups.RootFunctionGroupId);
        }
    }
}
