/*
 * Builds the root view model of the broadcast setup screen and registers its control and function
 * groups. The constructor creates the child view models and hands QuickControlLabels to Setup. It
 * also wires the status strip to the redundancy icons of the main and backup DSP cores, reached
 * through Setup. Load loads the children inside a non-regular assigner scope, then builds the
 * application view setup control group separately. MakeInitialAssignments connects menu change
 * notifications to Setup, refreshes disabled menu items and applies the current screen page. It
 * then pairs control and function groups through the GroupManager singleton for the setup, layer
 * manager, path live, event manager, IO, status bar, file browser and application view areas.
 */
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.ApplicationViewController.Data;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.SetupMenu.ViewModels.Broadcast;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using System;
using PRIRORA.AccessControl;
using Redundancy = PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.BroadcastSetupMenu.Data
{
    using AssignerGroups;
    using BroadcastSetupMenu.ScreenPageMenu;

    /// <summary>
    /// Passes ScreenViewMenuRootItem.Setup to the base view model and implements
    /// IMakesInitialAssignments, whose MakeInitialAssignments holds all group pairing rather than
    /// the constructor.
    /// </summary>
    class Root : SkeletonRootViewModel, IMakesInitialAssignments
    {
        public StatusStripViewModel StatusStrip { get; private set; }
        public QuickControlLabelsViewModel QuickControlLabels { get; }
        public SetupViewModel Setup { get; }
        public ApplicationViewSetupViewModel ApplicationViewSetup { get; }

        /// <summary>
        /// Created in the constructor but not added as a child; it is only used by
        /// MakeInitialAssignments for the allowed-items event and the disabled-items refresh.
        /// </summary>
        private readonly SetupMenuScreenPageMenuSetup m_menuSetup;

        /// <summary>
        /// Argument order inside AddChildren matters: QuickControlLabels is assigned before Setup
        /// receives it, and Setup must exist before the StatusStrip initializer reads its main and
        /// backup core redundancy icon view models.
        /// </summary>
        public Root() : base(ScreenViewMenuRootItem.Setup)
        {
            m_menuSetup = new SetupMenuScreenPageMenuSetup();

            // if additional sub view models that need configuration are created - please add them to the Load method

            AddChildren(

			    QuickControlLabels = new QuickControlLabelsViewModel(),
				Setup = new SetupViewModel(QuickControlLabels),

				StatusStrip = new StatusStripViewModel
                {
                    RedundancyIconsT1 = Setup.Options.SurfaceToEngine.EngineIOConfig.MainDspCoreViewModel.RedundancyIconsViewModel,
                    RedundancyIconsT2 = Setup.Options.SurfaceToEngine.EngineIOConfig.BackupDspCoreViewModel.RedundancyIconsViewModel
                },

                AccessControlClient.TheInstance,

				ApplicationViewSetup = new ApplicationViewSetupViewModel()
            );
        }

        public override void Load()
        {
            // Base loading runs first, before the scoped children and the separately built
            // application view control group.
            base.Load();

            // The scope is disposed when the using block ends, so it covers only the children
            // loaded inside it.
            using (var scope = new AssignerScope { Regularity = AssignerRegularity.NonRegular })
            {
                LoadAllScopedChildren(scope);
            }

			// ApplicationViewSetup assigner control group is built after being loaded using it's own scoped load function
			// It does not inherit from root view model
			ApplicationViewSetup.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.NonRegular }, "ApplicationViewSetupControl");
        }

        public void MakeInitialAssignments()
        {
            // Subscribes before the disabled items are refreshed, so any change notification
            // raised by that refresh reaches Setup.
            m_menuSetup.AllowedSetupItemsChangedEvent += Setup.OnAllowedSetupItemsChangedEvent;
            m_menuSetup.MenuItemsDisabler.UpdateDisabledItems();
            // Invoked directly with this and EventArgs.Empty so the current screen page is applied
            // once at startup without waiting for a value change.
            Setup.CurrentScreenPage_CurrentValueChanged(this, EventArgs.Empty);

            // Setup controls and functions are paired as non-regular groups with both regular
            // indices at zero.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("SetupControls", AssignerRegularity.NonRegular, 0, 0),
                new FunctionGroupId("SetupFunctions", AssignerRegularity.NonRegular, 0, 0));

            // The area helpers run before the status bar, file browser and application view groups
            // are assigned.
            MakeInitialLayerManagerSetupAssignments();
            MakeInitialPathLiveSetupAssignments();
            MakeInitialEventManagerSetupAssignments();
            MakeInitialIoSetupAssignments();

            // Status bar - scopes not regular due to this status present on main screen and setup
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous, 0, 0),
                new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0));

            // Groups handled outside PRIRORA.Setup package
            // File Browser
            Singleton<GroupManager>.Instance.Assign(SetupFileBrowserGroups.RootControlGroupId, SetupFileBrowserGroups.RootFunctionGroupId);

            // Application view viewer
            Singleton<GroupManager>.Instance.Assign(
                PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootControlGroupId,
                PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootFunctionGroupId);
        }

        private void MakeInitialIoSetupAssignments()
        {
            Singleton<GroupManager>.Instance.Assign(
                IoSetupGroups.IoSetupControlGroupId,
                IoSetupGroups.IoSetupFunctionGroupId);

            // The main and backup Dante address control groups each get their own control group id
            // by rank but share one function group.
            Singleton<GroupManager>.Instance.Assign(
                IoSetupGroups.GetDanteHcAddressesControlGroupId(Redundancy.RedundancyRank.Main),
                IoSetupGroups.IoSetupDanteHcAddressesFunctionGroupId);

            Singleton<GroupManager>.Instance.Assign(
                IoSetupGroups.GetDanteHcAddressesControlGroupId(Redundancy.RedundancyRank.Backup),
                IoSetupGroups.IoSetupDanteHcAddressesFunctionGroupId);
        }

        private void MakeInitialLayerManagerSetupAssignments()
        {
            // Each entry is a pair whose Item1 is the control group id and Item2 the matching
            // function group id.
            foreach (var certainGroupIdsForStaticAssignment in LayerManagerGroups.GroupIdsForStaticAssignment)
            {
                Singleton<GroupManager>.Instance.Assign(
                    certainGroupIdsForStaticAssignment.Item1,
                    certainGroupIdsForStaticAssignment.Item2);
            }

            // The constructed assigner is not stored; it takes the selected destination layer
            // control group's name, regularity and regular value, plus a function group name and
            // one internal, non-regular Dest.SelectedLayer function.
            new RegularityRegularGroupAssigner(
                    LayerManagerGroups.SelectedDestLayerControlGroupId.Name, // A unique name for functions
                    LayerManagerGroups.SelectedDestLayerControlGroupId.Regularity,
                    LayerManagerGroups.SelectedDestLayerControlGroupId.Regular,
                    "LayerManagerSelectedDestLayerFunctions",
                    new NetworkFunctionId("Dest.SelectedLayer", AssignerRegularity.NonRegular, 0, 0, AssignerFunctionLocation.Internal)
                    );
            
            // Same pattern as the layer assigner, for the selected destination bank and the
            // Dest.SelectedBank function.
            new RegularityRegularGroupAssigner(
                LayerManagerGroups.SelectedDestBankControlGroupId.Name, // A unique name for functions
                LayerManagerGroups.SelectedDestBankControlGroupId.Regularity,
                LayerManagerGroups.SelectedDestBankControlGroupId.Regular,
                "LayerManagerSelectedDestBankFunctions",
                new NetworkFunctionId("Dest.SelectedBank", AssignerRegularity.NonRegular, 0, 0, AssignerFunctionLocation.Internal)
            );
        }

        private void MakeInitialPathLiveSetupAssignments()
        {
            Singleton<GroupManager>.Instance.Assign(
                PathLiveSetupGroups.PathLiveSetupControlGroupId,
                PathLiveSetupGroups.PathLiveSetupFunctionGroupId);
        }

        void MakeInitialEventManagerSetupAssignments()
        {
            Singleton<GroupManager>.Instance.Assign(
                EventManagementGroups.TopLevelControlGroupId,
                EventManagementGroups.TopLevelFunctionGroupId);
        }
    }
}
