/*
 * Models a three-way mute mode of none, on when the fader is off, and on when the fader is on.
 * Each mode is an LED switch, and a MultiSwitchViewModel groups all three. When a switch turns on,
 * its long legend is stored. That legend appears in CurrentMuteOnStatusString only while output is
 * valid, and the text is cleared when output becomes invalid. Input and output validity are read
 * only from MuteNone's events, and MuteNone stands for the whole group. LoadInScope builds the
 * three switches under names that begin with the prefix given at construction.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow {
    public class MuteStateViewModel : ContainerViewModel, ILoadsInAssignerScope {
        #region Fields

        /// <summary>
        /// Placed in front of each control name in LoadInScope; for example, a prefix "Ch." gives
        /// "Ch.MuteOnFaderOn".
        /// </summary>
        private readonly string _controlPrefix;
        private MultiSwitchViewModel _switchViewModel;
        private LedSwitchAssignerControlViewModel _muteNone;
        private LedSwitchAssignerControlViewModel _muteOnFaderOff;
        private LedSwitchAssignerControlViewModel _muteOnFaderOn;
        private string _currentMuteOnStatusString;
        /// <summary>
        /// Legend of the switch that most recently turned on. It is kept after that switch turns
        /// off and is null until any switch turns on.
        /// </summary>
        private string _longFunctionLegend;
        private bool _inputValid;
        private bool _outputValid;

        #endregion

        public MuteStateViewModel(string controlPrefix) {
            _controlPrefix = controlPrefix;
            MuteNone = new LedSwitchAssignerControlViewModel();
            MuteOnFaderOff = new LedSwitchAssignerControlViewModel();
            MuteOnFaderOn = new LedSwitchAssignerControlViewModel();
            // These same three controls, in this order, make up the multi switch.
            LedSwitchAssignerControlViewModel[] controls = { MuteNone, MuteOnFaderOff, MuteOnFaderOn };
            SwitchViewModel = new MultiSwitchViewModel(controls);

            MuteNone.BoolLedStateChanged += StateChangedHandler;
            MuteOnFaderOff.BoolLedStateChanged += StateChangedHandler;
            MuteOnFaderOn.BoolLedStateChanged += StateChangedHandler;

            // Only MuteNone's validity is watched; validity changes on the other two switches do
            // not reach this view model.
            MuteNone.InputValidityChanged += InputValidityChangedHandler;
            MuteNone.OutputValidityChanged += OutputValidityChangedHandler;
        }

        #region Properties

        public MultiSwitchViewModel SwitchViewModel {
            get { return _switchViewModel; }
            private set { _switchViewModel = value; }
        }

        public LedSwitchAssignerControlViewModel MuteNone {
            get { return _muteNone; }
            private set { _muteNone = value; }
        }

        public LedSwitchAssignerControlViewModel MuteOnFaderOff {
            get { return _muteOnFaderOff; }
            private set { _muteOnFaderOff = value; }
        }

        public LedSwitchAssignerControlViewModel MuteOnFaderOn {
            get { return _muteOnFaderOn; }
            private set { _muteOnFaderOn = value; }
        }

        public string CurrentMuteOnStatusString {
            get { return _currentMuteOnStatusString; }
            set {
                // The equality check means PropertyChanged fires only on a real change. The two
                // validity setters below do the same.
                if (value == _currentMuteOnStatusString) return;
                _currentMuteOnStatusString = value;
                OnPropertyChanged();
            }
        }

        public bool InputValidBoolState {
            get { return _inputValid; }
            set {
                if (value == _inputValid) return;
                _inputValid = value;
                OnPropertyChanged();
            }
        }

        public bool OutputValidBoolState {
            get { return _outputValid; }
            set {
                if (value == _outputValid) return;
                _outputValid = value;
                OnPropertyChanged();
            }
        }

        #endregion

        private void InputValidityChangedHandler(object sender, EventArgs e) {
            InputValidBoolState = MuteNone.InputValid == InputValidity.Valid;
        }

        private void OutputValidityChangedHandler(object sender, EventArgs e) {
            // When output becomes valid, the stored legend is shown again; when it becomes
            // invalid, the text is cleared. Example: MuteOnFaderOn turns on while output is
            // invalid, so its legend is stored and the status stays empty; once MuteNone reports
            // Valid output, the status shows that legend.
            var newOutputValidState = MuteNone.OutputValid == OutputValidity.Valid;
            OutputValidBoolState = newOutputValidState;
            CurrentMuteOnStatusString = newOutputValidState ? _longFunctionLegend : string.Empty;
        }

        private void StateChangedHandler(object sender, EventArgs e) {
            // Only the three mute switches are subscribed, so sender is one of them. Turning a
            // switch off changes nothing, and the legend of the last switch turned on stays in
            // place.
            var control = sender as LedSwitchAssignerControlViewModel;
            if (control.BoolLedState) {
                _longFunctionLegend = control.LongFunctionLegend;
                if (OutputValidBoolState) {
                    CurrentMuteOnStatusString = _longFunctionLegend;
                }
            }
        }

        #region ILoadsInScope Implementation

        public void LoadInScope(AssignerScope assignerScope) {
            // The none switch is built under the name "MuteOnNone", not "MuteNone"; all three
            // names share the prefix.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                { MuteNone, _controlPrefix + "MuteOnNone" },
                { MuteOnFaderOff, _controlPrefix + "MuteOnFaderOff" },
                { MuteOnFaderOn, _controlPrefix + "MuteOnFaderOn" }
            });
        }

        #endregion
    }
}
