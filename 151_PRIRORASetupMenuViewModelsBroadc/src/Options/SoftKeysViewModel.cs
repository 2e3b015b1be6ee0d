/*
 * Holds eight soft key assignment view models, six for assignable key groups and two for fixed
 * function groups, and links them to the broadcast assigner. LoadInScope first loads all scoped
 * children, then creates three local controls at the scope's own location. It then walks the child
 * tree for SelectedFunctionViewModel items, so that their rename and swap requests go out through
 * two send-only controls and changes to the current assignments come back in through an event
 * control. Last, the three local controls are assigned by name to global functions.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using static PRIRORA.AssignerLib.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.SoftKeysAssignerArgs;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using CustomEventArgs = PRIRORA.NetworkTypes.ValueEventArgs;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class SoftKeysViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Display and Prepare do nothing, so values arriving at this control are ignored; it is
        /// used only to Send events outward.
        /// </summary>
        private class EventSenderControl : AssignerControl
        {
            public EventSenderControl(string name, AssignerRegularity type, int generic, int index = 0)
                : base(name, type, generic, index) { }

            public override void Display(CustomEventArgs e) { }

            public override void Prepare(PrepareEventArgs e) { }
        }

        /// <summary>
        /// These three stay null until LoadInScope runs; the handlers below use them.
        /// </summary>
        private EventSenderControl renameEventSender;
        private EventSenderControl swapEventSender;
        private EventAssignerControl assignmentsChangedSource;

        private readonly SoftKeyAssignmentsViewModel controlAssignments;
        private readonly SoftKeyAssignmentsViewModel masterAssignments;
        private readonly SoftKeyAssignmentsViewModel smallScreenAssignments;
        private readonly SoftKeyAssignmentsViewModel userAAssignments;
        private readonly SoftKeyAssignmentsViewModel userBAssignments;
        private readonly SoftKeyAssignmentsViewModel userCAssignments;
        private readonly SoftKeyAssignmentsViewModel masterMuteAssignments;
        private readonly SoftKeyAssignmentsViewModel channelViewPopoutUserKeyAssignments;

        public SoftKeysViewModel()
        {
            // Each view model gets its own group id; registering them as children lets
            // LoadAllScopedChildren load them with this page.
            AddChildren(
                // Assignable SoftKeys
                controlAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.Control512GroupId),
                masterAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.Master512GroupId),
                smallScreenAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.SmallScreen256GroupId),
                userAAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.Ts300UserAGroupId),
                userBAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.Ts300UserBGroupId),
                userCAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.Ts300UserCGroupId),

                // Fixed Function SoftKeys
                masterMuteAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.MuteGroupId),
                channelViewPopoutUserKeyAssignments = new SoftKeyAssignmentsViewModel(SoftKeyGroupId.ChannelViewGroupId)
            );
        }
        public SoftKeyAssignmentsViewModel ControlSoftKeyAssignments { get { return controlAssignments; } }
        public SoftKeyAssignmentsViewModel MasterSoftKeyAssignments { get { return masterAssignments; } }
        public SoftKeyAssignmentsViewModel SmallScreenSoftKeyAssignments { get { return smallScreenAssignments; } }
        public SoftKeyAssignmentsViewModel UserASoftKeyAssignments { get { return userAAssignments; } }
        public SoftKeyAssignmentsViewModel UserBSoftKeyAssignments { get { return userBAssignments; } }
        public SoftKeyAssignmentsViewModel UserCSoftKeyAssignments { get { return userCAssignments; } }
        public SoftKeyAssignmentsViewModel MasterMuteSoftKeyAssignments { get { return masterMuteAssignments; } }
        public SoftKeyAssignmentsViewModel ChannelViewPopoutUserKeyAssignments { get { return channelViewPopoutUserKeyAssignments; } }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Children are loaded before the local controls are made.
            base.LoadAllScopedChildren(assignerScope);

            // Each control takes the scope's regularity, regular and index, so all three live at
            // this page's location.
            renameEventSender = new EventSenderControl("SoftKeySetupRenameControl", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
            swapEventSender = new EventSenderControl("SoftKeySetupSwapperControl", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
            assignmentsChangedSource = new EventAssignerControl("CurrentSoftKeyAssignments", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);

            // Must come after the controls are created: SoftKeyUpdateReplacedFunction reads
            // assignmentsChangedSource when it subscribes.
            AttachPluginToSoftKeys();

            // Each local control is assigned to a global function at generic 0, index 0 for
            // broadcast, one function per control.
            TheAssigner.AssignByName(assignmentsChangedSource.Id, AssignerControlLocation.Local,
                "CurrentSoftKeyFunctionReplacements", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Broadcast);
            TheAssigner.AssignByName(swapEventSender.Id, AssignerControlLocation.Local,
                "SoftKeySwapper", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Broadcast);
            TheAssigner.AssignByName(renameEventSender.Id, AssignerControlLocation.Local,
                "SoftKeyRenamer", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Broadcast);
        }

        /// <summary>
        /// Three passes over the tree, each adding one event hookup to every
        /// SelectedFunctionViewModel it visits.
        /// </summary>
        private void AttachPluginToSoftKeys()
        {
            PerformTreeAction<SelectedFunctionViewModel>(SoftKeyActions);
            PerformTreeAction<SelectedFunctionViewModel>(SoftKeyApplyReplacedFunction);
            PerformTreeAction<SelectedFunctionViewModel>(SoftKeyUpdateReplacedFunction);
        }

        private void SoftKeyActions(SelectedFunctionViewModel softKeySelectionViewModel)
        {
            softKeySelectionViewModel.DisplayNameChanged += SoftKeyChanged;
        }

        private void SoftKeyChanged(object sender, SoftKeyRequestRenameValueEventArgs e)
        {
            // The rename request args are passed on unchanged to the assigned global renamer.
            renameEventSender.Send(e);
        }

        private void SoftKeyApplyReplacedFunction(SelectedFunctionViewModel softKeySelectionViewModel)
        {
            softKeySelectionViewModel.FunctionSwapChanged += SoftKeySwapRequested;
        }

        private void SoftKeySwapRequested(object sender, SoftKeyRequestSwapValueEventArgs e)
        {
            // The swap request args are passed on unchanged to the assigned global swapper.
            swapEventSender.Send(e);
        }

        private void SoftKeyUpdateReplacedFunction(SelectedFunctionViewModel softKeySelectionViewModel)
        {
            // Every selection view model is subscribed to the one shared control, so a single
            // change reaches all of them.
            assignmentsChangedSource.DisplayChanged += softKeySelectionViewModel.CurrentAssignedFunctionsChanged;
        }
    }
}
