/*
 * Builds and wires the insert panel of a details window: a selection switch, an "in" switch, a
 * routable LED, an effects container, an effects rack slot id and a display of the slot's
 * contents. The constructor puts the selection switch in SelectableViewControls and adds the other
 * controls as children. Two handlers link them: switching the selection on makes the path presets
 * offer the Insert section, and a new rack slot id sends its Regular part to the effects
 * container's presets. Load then builds each control in one assigner scope under an "Insert."
 * name. PathRouting and PathAutoRouting are set from elsewhere in the assembly.
 */
using System.Collections.Generic;
using PRIRORA.ChannelView.ViewModels.Broadcast.Presets;
using PRIRORA.Effects.ViewModels;
using PRIRORA.Effects.ViewModels.Broadcast;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Presets;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow {
    public class InsertViewModel : SelectablePanelViewModel {
        #region Fields

        private readonly PathPresetsViewModel _pathPresets;
        private readonly LedSwitchAssignerControlViewModel _selected;
        private readonly LedSwitchAssignerControlViewModel _in;
        private readonly EffectsContainerViewModel _effectsContainer;
        private SingleSubjectRoutingViewModel _pathRouting;
        private PathAutoRouting _pathAutoRouting;
        private readonly LedAssignerControlViewModel _insertIsRoutable;
        private readonly EffectsRackSlotIdViewModel _fxRackSlotId;
        private readonly FxDisplayViewModel _rackSlotContent;

        #endregion

        public InsertViewModel(ChannelDetailsPresetsViewModel presets) {
            _pathPresets = presets.PathPresets;
            // The selection switch is reachable only through SelectableViewControls and Selected;
            // Load below never builds it.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel> {
                {
                    "InsertSelected", _selected = new LedSwitchAssignerControlViewModel { }
                }
            };
            AddChildren(_in = new LedSwitchAssignerControlViewModel(),
                _effectsContainer = new EffectsContainerViewModel(presets.EffectsPresets),
                _insertIsRoutable = new LedAssignerControlViewModel(),
                _fxRackSlotId = new EffectsRackSlotIdViewModel(),
                _rackSlotContent = new FxDisplayViewModel());

            // Handlers are attached after every field is assigned, because both read Selected,
            // FxRackSlotId or EffectsContainer.
            Selected.BoolLedStateChanged += SelectedOnBoolLedStateChanged;
            FxRackSlotId.EffectsRackSlotIdChanged += EffectsRackSlotIdChangedHandler;
        }

        #region Properties

        public LedSwitchAssignerControlViewModel Selected { get { return _selected; } }

        public LedSwitchAssignerControlViewModel In { get { return _in; } }

        public EffectsContainerViewModel EffectsContainer { get { return _effectsContainer; } }

        public SingleSubjectRoutingViewModel PathRouting {
            get { return _pathRouting; }
            // Only code in the same assembly can set this, and it stays null until then; nothing
            // in this class reads it.
            internal set { _pathRouting = value; }
        }

        public PathAutoRouting PathAutoRouting {
            get { return _pathAutoRouting; }
            internal set { _pathAutoRouting = value; }
        }


        public LedAssignerControlViewModel InsertIsRoutable { get { return _insertIsRoutable; } }
        public EffectsRackSlotIdViewModel FxRackSlotId { get { return _fxRackSlotId; } }
        public FxDisplayViewModel RackSlotContent { get { return _rackSlotContent; } }

        #endregion

        private void EffectsRackSlotIdChangedHandler(object sender, System.EventArgs e) {
            // Only the Regular part of the slot id is used; the effects presets then follow the
            // slot this panel shows.
            var id = FxRackSlotId.EffectsRackSlotId.Regular;
            EffectsContainer.Presets.SetEffectSlotRegular(id);
        }

        private void SelectedOnBoolLedStateChanged(object sender, System.EventArgs e) {
            // Only a switch to on acts; switching off leaves the path presets unchanged.
            if (!Selected.BoolLedState) return;

            _pathPresets.SetAvailableSection(PresetUISection.Insert, string.Empty);
        }        

        public override void Load() {
            base.Load();
            // The scope uses RegRegIndReg with Regular 1 and Index 0, and is disposed at the end
            // of the block. The effects container is loaded first, then each control is built
            // under its own "Insert." name in this scope.
            using(var scope = new AssignerScope { Regularity = AssignerRegularity.RegRegIndReg, Regular = 1, Index = 0 }) {
                 scope.Load(EffectsContainer);
                 In.BuildAssignerControl(scope,"Insert.In");
                 InsertIsRoutable.BuildAssignerControl(scope,"Insert.IsRoutable");                 
                 FxRackSlotId.BuildAssignerControl(scope, "Insert.CurrentRackSlot");
                 RackSlotContent.BuildAssignerControl(scope, "Insert.RackSlotContent");                                                                               
            }
        }

    }
}
