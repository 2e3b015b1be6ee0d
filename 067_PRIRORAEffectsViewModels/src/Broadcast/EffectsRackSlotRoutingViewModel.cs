/*
 * Groups the controls for one effects rack slot's routing as children of a single container: a
 * slot content display, a slot assignment, an integer assigner control, a routing view and an
 * auto-routing object. The integer control's value is copied into the auto-routing leg number,
 * once at construction and again on each change event. LoadInScope binds this group to an assigner
 * scope: it loads the auto-routing object, then builds the three assigner controls under fixed
 * names.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.Effects.ViewModels.Broadcast
{
    public class EffectsRackSlotRoutingViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public EffectsRackSlotRoutingViewModel()
        {
            // Each property is assigned inside the AddChildren call, so SlaveRegular and
            // AutoRouting already exist when the event hookup and the first update below use them.
            AddChildren(

                RackSlotContent = new FxDisplayViewModel(),
                RackSlot = new AssignmentViewModel(),
                SlaveRegular = new IntAssignerControlViewModel(),
                Routing = new SingleSubjectRoutingViewModel(
                    new PRIRORA.Routing.ViewModels.ServiceClientContextProvider(GetType().ToString())),
                AutoRouting = new EffectsAutoRouting()
            );

            SlaveRegular.IntValueChanged += OnSlaveRegularChanged;
            // Sets the starting leg number so it matches the control before any change event has
            // fired.
            UpdateAutoRoutingLegNumber();
        }

        public FxDisplayViewModel RackSlotContent
        {
            get; private set;
        }
        public AssignmentViewModel RackSlot { get; private set; }
        public IntAssignerControlViewModel SlaveRegular { get; private set; }
        public SingleSubjectRoutingViewModel Routing { get; private set; }
        public EffectsAutoRouting AutoRouting { get; private set; }

        private void OnSlaveRegularChanged(object sender, EventArgs e)
        {
            UpdateAutoRoutingLegNumber();
        }

        private void UpdateAutoRoutingLegNumber()
        {
            // The leg number is the control's current integer as is; a value of 3 sets leg 3.
            AutoRouting.LegNumber = SlaveRegular.IntValue;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // AutoRouting is loaded into the scope as a whole, while the other three children are
            // built as named assigner controls in the next call.
            assignerScope.Load(AutoRouting);

            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { RackSlotContent, "EffetcsRackSlotRouting.RackSlotContent"},
                { RackSlot, "EffetcsRackSlotRouting.RackSlot"},
                { SlaveRegular, "EffetcsRackSlotRouting.SlaveRegular"}
            });
        }
    }
}
