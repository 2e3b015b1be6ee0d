/*
 * Builds the panning panel: a selection switch, a panner display, a theta pan view and a theta pan
 * mode switch. The theta pan view is sized from the panner's graph height and bottom-top values,
 * so its geometry follows the panner. Switching the selection on makes the path presets offer the
 * Panning section, with that section's full display name. Load builds every control in one
 * assigner scope, and the panner's names get an added "Panner." prefix.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.ThetaPan;
using PRIRORA.ViewModel.Presets;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow {
    public class PanViewModel : SelectablePanelViewModel {
        private readonly PathPresetsViewModel _pathPresets;
        private readonly LedSwitchAssignerControlViewModel _selected;
        private readonly PannerVm _pannerVm;
        private readonly ThetaPanViewModel _thetaPanVm;
        private readonly LedSwitchAssignerControlViewModel _thetaPanMode;

        public PanViewModel(PathPresetsViewModel presets) {
            _pathPresets = presets;
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel> {
                {
                    "PanSelected", _selected = new LedSwitchAssignerControlViewModel { }
                }
            };
            AddChildren(_pannerVm = new PannerVm(false), 
                _thetaPanVm = new ThetaPanViewModel(true, false,PanDisplay.GraphHeight,PanDisplay.GraphBottomTop),
                _thetaPanMode = new LedSwitchAssignerControlViewModel());
            Selected.BoolLedStateChanged += SelectedOnBoolLedStateChanged;
        }

        #region Properties

        public LedSwitchAssignerControlViewModel Selected { get { return _selected; } }
        public PannerVm PanDisplay { get { return _pannerVm; } }
        public ThetaPanViewModel ThetaPan { get { return _thetaPanVm; } }
        public LedSwitchAssignerControlViewModel ThetaPanMode { get { return _thetaPanMode; } }


        #endregion

        private void SelectedOnBoolLedStateChanged(object sender, System.EventArgs e) {
            // Only a switch to on acts; switching off leaves the path presets unchanged.
            if (!Selected.BoolLedState) return;
            _pathPresets.SetAvailableSection(NetworkTypes.PresetUISection.Panning,NetworkTypes.PresetUISectionEx.FullDisplayName(NetworkTypes.PresetUISection.Panning));
        }

        public override void Load() {
            base.Load();
            using (var scope = new AssignerScope { Regularity = NetworkTypes.AssignerRegularity.RegRegIndReg, Regular = 1, Index = 0, NamePrefix = "" }) {
                // Extend gives the panner controls names that begin with "Panner.". ThetaPan and
                // ThetaPanMode use the scope without that extension.
                PanDisplay.LoadInScope(scope.Extend("Panner."));
                ThetaPan.LoadInScope(scope);
                scope.BuildAssignerControl(ThetaPanMode,"ThetaPanMode");
            }
        }
    }
}
