/*
 * Builds the root view model for the effects menu screen and connects it to the assigner groups.
 * The constructor creates a status strip with master and spare redundancy icons, a quick control
 * labels model that it shares with the effects registry, and a follow-detail switch control, then
 * registers them as children together with the drive space and access control singletons. Load
 * opens an assigner scope with Load regularity and builds two controls in it. Their names,
 * "DrivespaceControl" and "FollowDetailButton", match the controls that SurfaceGroups declares.
 * MakeInitialAssignments pairs three control groups with their function groups, and one of those
 * pairs comes from SurfaceGroups' static ids.
 */
using System.Collections.Generic;
using PRIRORA.AccessControl;
using PRIRORA.ApplicationViewController;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace BroadcastEffectsMenu
{
  internal sealed class EffectsMenuRootViewModel : ApplicationIncludes.SkeletonRootViewModel, IMakesInitialAssignments
  {
    private readonly RegistryCollection effects;
    private readonly LedSwitchAssignerControlViewModel followDetail;
    private readonly StatusStripViewModel statusStrip;
    private readonly QuickControlLabelsViewModel quickControlLabels;

    public EffectsMenuRootViewModel()
      : base(ScreenViewMenuRootItem.Effects)
    {
      // Both icon sets go into the status strip and are also added as children on their own.
      RedundancyIconsViewModel iconsViewModel1 = new RedundancyIconsViewModel(RedundancyRank.Master);
      RedundancyIconsViewModel iconsViewModel2 = new RedundancyIconsViewModel(RedundancyRank.Spare);
      this.statusStrip = new StatusStripViewModel()
      {
        RedundancyIconsT1 = iconsViewModel1,
        RedundancyIconsT2 = iconsViewModel2
      };
      QuickControlLabelsViewModel controlLabelsViewModel;
      // One labels instance is both stored and given to RegistryCollection, so Effects and
      // QuickControlLabels share it.
      this.quickControlLabels = controlLabelsViewModel = new QuickControlLabelsViewModel();
      this.effects = new RegistryCollection(controlLabelsViewModel);
      this.followDetail = new LedSwitchAssignerControlViewModel();
      // QuickControlLabels and Effects are read through their getters here, so the fields must be
      // assigned before this line or null children would be added.
      this.AddChildren((ViewModel) iconsViewModel1, (ViewModel) iconsViewModel2, (ViewModel) this.statusStrip, (ViewModel) QuickControlLabels, (ViewModel) Effects, (ViewModel) SystemDriveSpaceViewModel.Instance, (ViewModel) this.followDetail, (ViewModel) AccessControlClient.TheInstance);
    }

    public StatusStripViewModel StatusStrip
    {
      get
      {
        return this.statusStrip;
      }
    }

    public RegistryCollection Effects
    {
      get
      {
        return this.effects;
      }
    }

    public LedSwitchAssignerControlViewModel FollowDetail
    {
      get
      {
        return this.followDetail;
      }
    }

    public QuickControlLabelsViewModel QuickControlLabels
    {
      get
      {
        return this.quickControlLabels;
      }
    }

    public override void Load()
    {
      base.Load();
      // Disposing the scope ends it, so every control must be built inside this block.
      using (AssignerScope assignerScope = new AssignerScope()
      {
        Regularity = AssignerRegularity.Load,
        Regular = 0
      })
      {
        this.LoadAllScopedChildren(assignerScope);
        ((AssignerControlBuilderViewModel) SystemDriveSpaceViewModel.Instance).BuildAssignerControl(assignerScope, "DrivespaceControl");
        // "FollowDetailButton" pairs with the control added in
        // SurfaceGroups.AddFollowDetailControl.
        PRIRORA.UIFramework.Assigner.Extensions.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>()
        {
          {
            (IBuildsAssignerControl) this.FollowDetail,
            "FollowDetailButton"
          }
        });
      }
    }

    void IMakesInitialAssignments.MakeInitialAssignments()
    {
      // The status bar control group uses Load regularity, while its function group uses
      // SystemStart regularity.
      Singleton<GroupManager>.Instance.Assign(new ControlGroupId("StatusBarControls", AssignerRegularity.Load, 0, 0), new FunctionGroupId("StatusBarFunctions", AssignerRegularity.SystemStart, 0, 0));
      // These static ids are the same ones SurfaceGroups uses for the groups it builds during
      // EntryPoint.ConfigureAssigner.
      Singleton<GroupManager>.Instance.Assign(BroadcastEffectsMenu.SurfaceGroups.SurfaceControlGroupId, BroadcastEffectsMenu.SurfaceGroups.SurfaceFunctionGroupId);
      Singleton<GroupManager>.Instance.Assign(PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootControlGroupId, PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootFunctionGroupId);
    }
  }
}
