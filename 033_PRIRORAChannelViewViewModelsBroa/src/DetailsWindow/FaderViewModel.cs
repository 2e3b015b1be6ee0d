/*
 * Builds the fader part of a broadcast details window as a selectable panel. The panel owns a
 * "FaderSelected" LED switch and seven child panel view models, registers those children, and
 * loads them under one assigner scope. When the switch turns on, it makes the faders-controls
 * section available on the shared path presets view model. The fader-start events view model is
 * held and exposed, but it is not passed to AddChildren.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Presets;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class FaderViewModel : SelectablePanelViewModel
    {
        private readonly PathPresetsViewModel _presets;

        public FaderViewModel(PathPresetsViewModel presets, FaderStartEventsViewModel faderStarts, AfvEventsViewModel afvEvents)
        {
            _presets = presets;
            // _selected is assigned inside the initializer, so Selected is already non-null when
            // the handler is attached at the end of the constructor.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                {"FaderSelected", _selected = new LedSwitchAssignerControlViewModel()},
            };

            _faderStarts = faderStarts;

            // Each child is created inline and stored in its readonly field in the same
            // expression. Only the AFV panel receives an injected dependency, afvEvents.
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
            {
                _vcas = new VcasViewModel(),
                _muteGroups = new MuteGroupsViewModel(),
                _faderPanel = new FaderPanelViewModel(),
                _automixPanel = new AutomixPanelViewModel(),
                _secondFaderPanel = new SecondFaderPanelViewModel(),
                _afvPanel = new AfvPanelViewModel(afvEvents),
                _remoteControl = new FaderRemoteControlViewModel()
            });
            Selected.BoolLedStateChanged += SelectedOnSelectedChanged;
        }

        public LedSwitchAssignerControlViewModel Selected => _selected;
        public VcasViewModel Vcas => _vcas;
        public MuteGroupsViewModel MuteGroups => _muteGroups;
        public FaderPanelViewModel FaderPanel => _faderPanel;
        public AutomixPanelViewModel AutomixPanel => _automixPanel;
        public SecondFaderPanelViewModel SecondFaderPanel => _secondFaderPanel;
        public AfvPanelViewModel AfvPanel => _afvPanel;
        public FaderStartEventsViewModel FaderStarts => _faderStarts;
        public FaderRemoteControlViewModel RemoteControl => _remoteControl;

        /// <summary>
        /// Only a switch turning on acts here. Turning it off leaves the presets section as it was.
        /// </summary>
        private void SelectedOnSelectedChanged(object sender, EventArgs e)
        {
            if (Selected.BoolLedState)
                _presets.SetAvailableSection(PresetUISection.FadersControls, PresetUISection.FadersControls.FullDisplayName());
        }
        
        /// <summary>
        /// base.Load runs first, and then the children load inside a scope that is disposed when
        /// the using block ends.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // All properties are set before LoadAllScopedChildren receives the scope.
            using (var scope = new AssignerScope())
            {
                scope.Regularity = AssignerRegularity.Regular;
                scope.Regular = 1;
                scope.Index = 0;
                scope.NamePrefix = "";
                LoadAllScopedChildren(scope);
            }
        }

        /// <summary>
        /// Each field is assigned once in the constructor and read through its matching property.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel _selected;
        private readonly VcasViewModel _vcas;
        private readonly MuteGroupsViewModel _muteGroups;
        private readonly FaderPanelViewModel _faderPanel;
        private readonly AutomixPanelViewModel _automixPanel;
        private readonly SecondFaderPanelViewModel _secondFaderPanel;
        private readonly AfvPanelViewModel _afvPanel;
        private readonly FaderStartEventsViewModel _faderStarts;
        private readonly FaderRemoteControlViewModel _remoteControl;
    }
}
