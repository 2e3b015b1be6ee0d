/*
 * Builds one LED switch per detector slot and groups the switches under a multi-switch child. It
 * tracks the legend of the lit switch as SelectedRackSlot. Property changes from each switch go to
 * MemberSwitchViewModelChanged, which copies LongFunctionLegend into SelectedRackSlot whenever
 * that switch's LED is on. LoadInScope extends the scope with "Detector.", loads the scoped
 * children, then builds each switch's assigner control under "Select" plus its array index.
 */
using System;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ViewModel.SignalSwitcher
{
    public class SignalSwitcherDetectorSelectViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly MultiSwitchViewModel multiSwitch;
        private readonly LedSwitchAssignerControlViewModel[] rackSlotSelectSwitches;
        private string selectedRackSlot;


        public SignalSwitcherDetectorSelectViewModel()
        {
            // One slot more than the many-to-many regular count: if NumRegulars returns 4, five
            // switches are created at indices 0 to 4.
            int numDetectors = 1 + AssignerRegularityHelper.NumRegulars(AssignerRegularity.ManyToMany);
            rackSlotSelectSwitches = new LedSwitchAssignerControlViewModel[numDetectors];
            for (int i = 0; i < numDetectors; i++)
            {
                RackSlotSelectSwitches[i] = new LedSwitchAssignerControlViewModel();
                RackSlotSelectSwitches[i].PropertyChanged += MemberSwitchViewModelChanged;
            }
            AddChildren(multiSwitch = new MultiSwitchViewModel(RackSlotSelectSwitches));
        }

        public MultiSwitchViewModel MultiSwitch => multiSwitch;

        public LedSwitchAssignerControlViewModel[] RackSlotSelectSwitches => rackSlotSelectSwitches;

        public string SelectedRackSlot
        {
            get { return selectedRackSlot; }
            set
            {
                if (selectedRackSlot != value)
                {
                    selectedRackSlot = value;
                    OnPropertyChanged(nameof(SelectedRackSlot));
                }
            }
        }


        private void MemberSwitchViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is LedSwitchAssignerControlViewModel viewModel)
            {
                // Legend changes count too, so a lit switch whose legend changes updates the
                // selection. A switch turning off leaves the last selection as it was.
                if (e.PropertyName == "BoolLedState" || e.PropertyName == "LongFunctionLegend")
                {
                    if (viewModel.BoolLedState)
                    {
                        SelectedRackSlot = viewModel.LongFunctionLegend;
                    }
                }
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope extendedAssignerScope = assignerScope.Extend("Detector.");

            LoadAllScopedChildren(extendedAssignerScope);

            Dictionary<IBuildsAssignerControl, string> dictionary =
                RackSlotSelectSwitches.ToDictionary(x => (IBuildsAssignerControl)x, InvariantIndexName);

            extendedAssignerScope.BuildAssignerControls(dictionary);
        }

        private string InvariantIndexName(LedSwitchAssignerControlViewModel viewModel)
        {
            // The name comes from the switch's position in the fixed array, so the fourth switch
            // is always "Select3".
            return "Select" + Array.IndexOf(RackSlotSelectSwitches, viewModel);
        }
    }
}
