/*
 * Tracks which clock sync source has been achieved and turns it into a display label. The state is
 * held in assigner controls for the source, a MADI input, a Blacklight input and one
 * MADI-over-Blacklight input per Blacklight port. A change to any of these controls runs
 * UpdateAchievedSettings, which rebuilds the label and then raises AchievedSettingsChanged.
 * LoadInScope builds the controls under their scope names and then binds each one to a network
 * function; the per-port controls get 1-based port indices in both steps. GetCurrentSyncSource
 * packs the current values into a SyncSourceSelection.
 */
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace PRIRORA.ViewModel.Clock
{
    public class AchievedSyncSourceViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public AchievedSyncSourceViewModel()
        {
            // The port count is the maximum for the triple-level regularity. It fixes how many
            // per-port controls are created below and how many are built and assigned in
            // LoadInScope.
            _inputs = AssignerRegularityHelper.Max(AssignerRegularity.TripleLevelAutoIncremental);
            _hardwareInputLabel = _madiInputLabel = string.Empty;

            AddChildren(_syncSourceControl = new EnumAssignerControlViewModel<SyncSource>(),
                        _inputControl      = new IntAssignerControlViewModel(),
                        _subInputControl   = new IntAssignerControlViewModel());
            AddChildren(_subSubInputControls = Enumerable.Range(1, NumberOfBlacklightPorts)
                                                         .Select(port => new IntAssignerControlViewModel())
                                                         .BuildReadOnlyObservableCollection());

            // Every input control here, and the source control below, feeds the same handler, so
            // any change rebuilds the whole label and raises AchievedSettingsChanged.
            AchievedSyncMadiInput.IntValueChanged                 += OnAchievedSettingChanged;
            AchievedSyncBlacklightInput.IntValueChanged           += OnAchievedSettingChanged;

            foreach (IntAssignerControlViewModel subSubInputControl in AchievedSyncMadiOverBlacklightInput)
            {
                subSubInputControl.IntValueChanged  += OnAchievedSettingChanged;
            }

            AchievedSyncSource.ValueChanged  += OnAchievedSettingChanged;

            // Builds the initial label from the controls' starting values. Here _defaultInputLabel
            // is still null, so UpdateInputLabels skips its own label update, and only the later
            // call in UpdateAchievedSettings sets AchievedInputLabel.
            UpdateAchievedSettings();
        }

        public int NumberOfBlacklightPorts
        {
            get
            {
                return _inputs;
            }
        }

        public EnumAssignerControlViewModel<SyncSource> AchievedSyncSource
        {
            get
            {
                return _syncSourceControl;
            }
        }

        public IntAssignerControlViewModel AchievedSyncMadiInput
        {
            get
            {
                return _inputControl;
            }
        }

        public IntAssignerControlViewModel AchievedSyncBlacklightInput
        {
            get
            {
                return _subInputControl;
            }
        }

        public ReadOnlyObservableCollection<IntAssignerControlViewModel> AchievedSyncMadiOverBlacklightInput
        {
            get
            {
                return _subSubInputControls;
            }
        }

        public string AchievedInputLabel
        {
            get
            {
                return _overallLabelString;
            }
            private set
            {
                _overallLabelString = value;
                OnPropertyChanged("AchievedInputLabel");
            }
        }

        public event EventHandler AchievedSettingsChanged;

        private void OnAchievedSettingChanged(object sender, EventArgs e)
        {
            UpdateAchievedSettings();
        }

        private void UpdateAchievedSettings()
        {
            // The Blacklight input is 1-based, so it maps to a per-port list index one lower. For
            // example, input 3 reads index 2, and an input of 0 or below falls back to index 0.
            int numSubSubs = (AchievedSyncBlacklightInput.IntValue > 0) ? AchievedSyncBlacklightInput.IntValue - 1 : 0;
            // An input above the port count yields an index past the end of the list and is
            // reported through the assert. For example, input 5 with 4 ports gives index 4.
            if (AchievedSyncMadiOverBlacklightInput.Count <= numSubSubs)
            {
                PriroraAssert.Fail("Invalid blacklight index.");
            }

            // The per-port value is read for a port in range (0 otherwise), and UpdateInputLabels
            // uses it only for MadiOverBlacklight.
            UpdateInputLabels(AchievedSyncSource.Value,  AchievedSyncBlacklightInput.IntValue, AchievedSyncMadiInput.IntValue, (numSubSubs < AchievedSyncMadiOverBlacklightInput.Count) ? AchievedSyncMadiOverBlacklightInput[numSubSubs].IntValue : 0);

            // Set after UpdateInputLabels, so the label update made in that method uses the
            // previous source's display string; the call below then rebuilds the label with the
            // current one.
            _defaultInputLabel = AchievedSyncSource.Value.ToDisplayString();

            UpdateAchievedInputLabel();

            // Raised only after AchievedInputLabel holds the new text, so handlers see the updated
            // label.
            AchievedSettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LoadInScope(AssignerScope scope)
        {
            // Names the three single controls here; the per-port controls follow, with suffixes
            // ".1" to ".N" for N ports.
            scope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {AchievedSyncSource,   "Clock_AchievedSyncSource"},
                    {AchievedSyncMadiInput,    "Clock_AchievedSyncMadiInput"},
                    {AchievedSyncBlacklightInput, "Clock_AchievedSyncBlacklightInput"}
                });

            for (int hw = 1; hw <= NumberOfBlacklightPorts; hw++)
            {
                scope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        {AchievedSyncMadiOverBlacklightInput[hw - 1], "Clock_AchievedSyncMadiOverBlacklightInput." + hw.ToString()}
                    });
            }

            AssignToFunction();
        }

        private void AssignToFunction()
        {
            var instanceToFunctionMap = new Dictionary<AssignerControlViewModel, string>
            {
                {AchievedSyncSource,        "MainDspAchievedSyncSource"},
                {AchievedSyncMadiInput,         "MainDspAchievedSyncMadiInput"},
                {AchievedSyncBlacklightInput,      "MainDspAchievedSyncBlacklightInput"}
            };

            foreach (var mapping in instanceToFunctionMap)
            {
                mapping.Key.AssignControlToFunction(new NetworkFunctionId(mapping.Value, AssignerRegularity.SecondLevelAutoIncremental, 0, 0, AssignerFunctionLocation.SourcePort));
            }

            for (int i = 0; i < NumberOfBlacklightPorts; i++)
            {
                var suboptionMap = new Dictionary<AssignerControlViewModel, string>
                {
                    {AchievedSyncMadiOverBlacklightInput[i], "MainDspAchievedSyncMadiOverBlacklightInput"}
                };

                foreach (var mapping in suboptionMap)
                {
                    // Every port shares one function name and is told apart by the 1-based port
                    // index, so list index 0 binds port 1.
                    mapping.Key.AssignControlToFunction(new NetworkFunctionId(mapping.Value, AssignerRegularity.TripleLevelAutoIncremental, i + 1, 0, AssignerFunctionLocation.SourcePort));
                }
            }
        }

        private void UpdateInputLabels(SyncSource syncSource, int blacklightInput, int madiInput, int madiOverBlacklightInput)
        {
            switch (syncSource)
            {
                case SyncSource.StreamingRemote:
                    _hardwareInputLabel = blacklightInput.ToString(CultureInfo.InvariantCulture);
                    _madiInputLabel = String.Empty;
                    break;
                case SyncSource.Madi:
                    _hardwareInputLabel = madiInput.ToString(CultureInfo.InvariantCulture);
                    _madiInputLabel = String.Empty;
                    break;
                // Only this source uses both a Blacklight port and the MADI input carried over it.
                case SyncSource.MadiOverBlacklight:
                    _hardwareInputLabel = blacklightInput.ToString(CultureInfo.InvariantCulture);
                    _madiInputLabel = madiOverBlacklightInput.ToString(CultureInfo.InvariantCulture);
                    break;
                default:
                    _hardwareInputLabel = _madiInputLabel = String.Empty;
                    break;
            }

            // Null only during the first call from the constructor, before any display string has
            // been stored.
            if (_defaultInputLabel != null)
            {
                UpdateAchievedInputLabel();
            }
        }

        private void UpdateAchievedInputLabel()
        {
            // Clears the numbers whenever the source reports no inputs, even if UpdateInputLabels
            // filled them.
            if (!AchievedSyncSource.Value.HasInputs())
            {
                _hardwareInputLabel = _madiInputLabel = string.Empty;
            }

            if (AchievedSyncSource.Value == SyncSource.MadiOverBlacklight)
            {
                // For example, Blacklight input 2 carrying MADI input 5 gives "BLII 2 MADI 5".
                AchievedInputLabel = String.Format("BLII {0} MADI {1}", _hardwareInputLabel, _madiInputLabel);
            }
            else
            {
                // Other sources show their display string, then a space, then the input number,
                // e.g. the MADI display string plus " 3" for input 3. With no inputs, only the
                // trailing space follows the display string.
                AchievedInputLabel = _defaultInputLabel + " " + _hardwareInputLabel;
            }
        }

        public SyncSourceSelection GetCurrentSyncSource()
        {
            switch (AchievedSyncSource.Value)
            {
                case SyncSource.Madi:
                    return new SyncSourceSelection(SyncSource.Madi, input: AchievedSyncMadiInput.IntValue);
                case SyncSource.StreamingRemote:
                    return new SyncSourceSelection(SyncSource.StreamingRemote, input: AchievedSyncBlacklightInput.IntValue);
                case SyncSource.MadiOverBlacklight:
                    // The per-port value is read for the selected port, so port 2 reads list index
                    // 1, and a port outside 1 to the port count returns null instead of a
                    // selection.
                    int outputInput = AchievedSyncBlacklightInput.IntValue;
                    if (outputInput < 1 || AchievedSyncMadiOverBlacklightInput.Count < outputInput)
                    {
                        return null;
                    }

                    return new SyncSourceSelection(SyncSource.MadiOverBlacklight, input: outputInput, subInput: AchievedSyncMadiOverBlacklightInput[outputInput - 1].IntValue);
                default:
                    return new SyncSourceSelection(AchievedSyncSource.Value);
            }
        }

        private string _overallLabelString;
        private string _madiInputLabel;
        private string _hardwareInputLabel;
        private string _defaultInputLabel;

        private readonly int _inputs;
        private readonly ReadOnlyObservableCollection<IntAssignerControlViewModel> _subSubInputControls;
        private readonly IntAssignerControlViewModel _inputControl;
        private readonly IntAssignerControlViewModel _subInputControl;
        private readonly EnumAssignerControlViewModel<SyncSource> _syncSourceControl;
    }
}
