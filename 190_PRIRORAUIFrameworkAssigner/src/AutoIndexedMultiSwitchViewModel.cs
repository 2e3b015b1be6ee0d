/*
 * Builds a row of LED switch view models whose count is set through NumSwitches, and exposes only
 * the ones whose output is currently valid. Setting NumSwitches replaces the whole array and
 * subscribes to each new switch's validity event. Because of that subscription, the filtered
 * Switches list and AnySwitchesValid are recomputed whenever any switch changes validity.
 * LoadInScope walks that array to build each switch's assigner control, so it must come after
 * NumSwitches has been set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner {
    public class AutoIndexedMultiSwitchViewModel : ViewModel, ILoadsInAssignerScope, IHasLedSwitchViewModels {
        private int numSwitches;
        /// <summary>
        /// Every switch built for the current count, valid or not; Switches is a filtered view of
        /// this array.
        /// </summary>
        private LedSwitchAssignerControlViewModel[] buildSwitch;
        private string controlNamesPrefix;
        private bool anySwitchesValid;
        private IEnumerable<LedSwitchAssignerControlViewModel> switches = Enumerable.Empty<LedSwitchAssignerControlViewModel>();

        public AutoIndexedMultiSwitchViewModel() {}
       
        public int NumSwitches {
            get { return numSwitches; }
            set {
                // An unchanged count keeps the existing switch objects and their state.
                if (numSwitches == value) {
                    return;
                }
                numSwitches = value;
                BuildSwitches();
            }
        }

        public string ControlNamesPrefix {
            get { return controlNamesPrefix; }
            set {
                if (string.Equals(value, controlNamesPrefix)) {
                    return;
                }
                controlNamesPrefix = value;
                OnPropertyChanged("ControlNamesPrefix");
            }
        }

        public IEnumerable<LedSwitchAssignerControlViewModel> Switches {
            get { return switches; }
            private set {
                switches = value;
                OnPropertyChanged("Switches");
            }
        }

        public bool AnySwitchesValid {
            get { return anySwitchesValid; }
            private set {
                anySwitchesValid = value;
                OnPropertyChanged("AnySwitchesValid");
            }
        }

        private void BuildSwitches() {
            // Range starts at 1 only to yield numSwitches items; a count of 0 gives an empty
            // array, so Switches is empty and AnySwitchesValid becomes false.
            buildSwitch = Enumerable.Range(1, numSwitches)
                .Select(i => new LedSwitchAssignerControlViewModel())
                .ToArray();
            foreach (var newSwitch in buildSwitch) {
                newSwitch.OutputValidityChanged += SwitchValidityChanged;
            }

            HandleSwitchValidityChanged();
        }

        private void HandleSwitchValidityChanged() {
            // Rebuilt from the full array on each validity change, so a switch that turns valid
            // again reappears in its original position.
            Switches = buildSwitch.Where(vm => vm.OutputValid == OutputValidity.Valid)
                .BuildReadOnlyObservableCollection();
            AnySwitchesValid = Switches.Any();
        }

        public void LoadInScope(AssignerScope assignerScope) {
            // A null prefix extends the scope with an empty string.
            using (var subScope = assignerScope.Extend(ControlNamesPrefix ?? string.Empty)) {
                foreach (var toBuild in buildSwitch
                    .Select((vm, i) => new { vm, n = i+1 })) {
                    subScope.Index = toBuild.n;
                    toBuild.vm.BuildAssignerControl(subScope, "Switch");
                }
            }
        }

        private void SwitchValidityChanged(object sender, EventArgs e) {
            HandleSwitchValidityChanged();
        }
    }
}
