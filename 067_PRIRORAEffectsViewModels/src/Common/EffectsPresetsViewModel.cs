/*
 * Drives the effects presets browser. It switches between a whole-rack mode and a single-slot mode
 * and turns a system-presets view on and off. The toggle commands keep the two modes exclusive and
 * then update the shared arg builder's preset file filter and the browser labels. Outside callers
 * give the builder the current rack type and slot regular. When the builder reports changed filter
 * parameters, the browser's preset-type caption is rebuilt. Drive space changes from the shared
 * system drive model are passed on to the disk browser.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.DisplayUtils;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Helper;

namespace PRIRORA.Effects.ViewModels.Common
{
    public class EffectsPresetsViewModel : PRIRORA.UIFramework.ViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The same builder is passed twice to the presets browser, and it also supplies filter
        /// changes, the rack type and the slot regular, so all of these share its state.
        /// </summary>
        private readonly EffectsPresetsArgBuilder effectsRackPresetsArgBuilder = new EffectsPresetsArgBuilder();

        public EffectsPresetsViewModel()
        {
            PresetsBrowser = new PresetsBrowserViewModel(effectsRackPresetsArgBuilder, effectsRackPresetsArgBuilder);

            // Drive space updates come from the shared singleton rather than from an assigner
            // scope.
            SystemDriveSpaceViewModel.Instance.DriveSpacedChanged += OnDriveSpaceChanged;
            InitializeCommands();

            // Subscribed after PresetsBrowser is created, because the handler writes to it.
            effectsRackPresetsArgBuilder.FilterParametersChanged += OnFilterParametersChanged;

            PresetCloseButtonCommand = new SimpleCommand { ExecuteDelegate = OnPresetCloseButton };
        }

        public event EventHandler CloseButtonClicked;
        public ICommand PresetCloseButtonCommand { get; private set; }
        public ICommand ShowSystemPresetsCommand { get; private set; }

        private void OnFilterParametersChanged(object sender, EventArgs e)
        {
            var activeArg = effectsRackPresetsArgBuilder.GetCurrentPresetTypeArgs();

            // For a slot, the caption joins the effect's display name with the regular, giving
            // "<name> Presets for Slot 2" for regular 2. Data types other than these two leave the
            // caption as it is.
            if (activeArg.DataType == PRIRORA.NetworkTypes.PresetDataType.EffectSlot)
            {
                PresetsBrowser.CurrentPresetTypeString = $"{string.Format("{0} Presets for Slot {1}", activeArg.FxRackEffectType.FullDisplayName(), effectsRackPresetsArgBuilder.GetCurrentPresetTypeArgs().PresetRegular)}";
            }
            else if (activeArg.DataType == PRIRORA.NetworkTypes.PresetDataType.EffectsRack)
            {
                PresetsBrowser.CurrentPresetTypeString = $"Presets for all racks";
            }
        }

        private void OnDriveSpaceChanged(object sender, PRIRORA.NetworkTypes.DriveSpaceInfoValueEventArgs e)
        {
            PresetsBrowser.Browser.FileBrowser.DiskBrowser.UpdateDiskSpace(e);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // PresetsBrowser is the only control built here, and it is named "FxPresetsBrowser".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { PresetsBrowser, "FxPresetsBrowser"}
            });
        }

        #region // ViewModel Proxies

        public PresetsBrowserViewModel PresetsBrowser { get; private set; }

        public bool RacksMode
        {
            get => _racksMode;
            private set
            {
                // Like the other mode flags, this setter raises PropertyChanged only when the
                // value actually changes.
                if (value != _racksMode)
                {
                    _racksMode = value;
                    OnPropertyChanged(nameof(RacksMode));
                }
            }
        }

        public bool SlotParamsMode
        {
            get => _slotParamsMode;
            private set
            {
                if (value != _slotParamsMode)
                {
                    _slotParamsMode = value;
                    OnPropertyChanged(nameof(SlotParamsMode));
                }
            }
        }

        /// <summary>
        /// The toggles set this to true while either mode is on.
        /// </summary>
        public bool UiActive
        {
            get => _uiActive;
            private set
            {
                if (_uiActive != value)
                {
                    _uiActive = value;
                    OnPropertyChanged(nameof(UiActive));
                }
            }
        }

        public bool LoadSystemPresetsModeActive
        {
            get => _loadSystemPresetsModeActive;
            private set
            {
                if (value != _loadSystemPresetsModeActive)
                {
                    _loadSystemPresetsModeActive = value;
                    OnPropertyChanged(nameof(LoadSystemPresetsModeActive));
                }
            }
        }

        public ICommand SetRacksModeCommand { get; private set; }
        public ICommand SetEffectSlotModeCommand { get; private set; }

        /// <summary>
        /// None means the slot has no effect: slot mode is closed, but only while it is both
        /// selected and active, and racks mode is left alone.
        /// </summary>
        public void SetEffectsRackType(PRIRORA.NetworkTypes.EffectsRackType type)
        {
            // For None, the builder's rack type is not updated, so it keeps the last type that was
            // set.
            if (type == PRIRORA.NetworkTypes.EffectsRackType.None)
            {
                if (SlotParamsMode && UiActive)
                {
                    SlotParamsMode = false;
                    UiActive = false;
                }
            }
            else
            {
                effectsRackPresetsArgBuilder.SetCurrentEffectRackType(type);
            }

            // Runs in both branches; when both modes are off, it changes nothing.
            UpdatePresetFilter();
        }

        public void SetEffectSlotRegular(int regular)
        {
            // Only passes the regular to the builder; nothing here refreshes the browser.
            effectsRackPresetsArgBuilder.SetRegular(regular);
        }

        #endregion

        private void InitializeCommands()
        {
            SetRacksModeCommand = new RelayCommand(ToggleRacksMode);
            SetEffectSlotModeCommand = new RelayCommand(ToggleSlotParamsMode);
            ShowSystemPresetsCommand = new SimpleCommand { ExecuteDelegate = ShowSystemPresets };
        }

        private void ToggleRacksMode(object parameter)
        {
            // Clearing the other mode first keeps the two exclusive: with slot mode on, this
            // toggle turns racks mode on and slot mode off.
            SlotParamsMode = false;
            RacksMode = !RacksMode;

            // The filter is updated before UiActive is recomputed; toggling racks mode off with
            // slot mode already off sets UiActive to false.
            UpdatePresetFilter();

            UiActive = RacksMode || SlotParamsMode;
        }

        private void ToggleSlotParamsMode(object parameter)
        {
            RacksMode = false;
            SlotParamsMode = !SlotParamsMode;

            UpdatePresetFilter();

            UiActive = RacksMode || SlotParamsMode;
        }

        private void UpdatePresetFilter()
        {
            // Racks mode is checked first. When neither mode is on, the filter and labels keep
            // their previous values.
            if (RacksMode)
            {
                effectsRackPresetsArgBuilder.SetFilteredPresetFileType(EffectPresetFileType.WholeRack);
                PresetsBrowser.UpdateUiProperties("Whole Rack");
            }
            else if (SlotParamsMode)
            {
                effectsRackPresetsArgBuilder.SetFilteredPresetFileType(EffectPresetFileType.SingleSlot);
                // The label comes from the builder's current rack type, as last set through
                // SetEffectsRackType.
                PresetsBrowser.UpdateUiProperties(effectsRackPresetsArgBuilder.CurrentEffectRackType.FullDisplayName());
            }
        }

        private void ToggleSystemPresetsMode(object parameter)
        {
            // After the flip, the lines below turn off saving, the disk browser and new-directory
            // creation while system presets are shown, and turn them back on when that mode ends.
            LoadSystemPresetsModeActive = !LoadSystemPresetsModeActive;

            ((FileBrowserAssignerViewModel)PresetsBrowser).SetSystemTemplatesMode(PRIRORA.NetworkTypes.BrowserPaneType.Preset, LoadSystemPresetsModeActive);
            PresetsBrowser.LoadSaveButtons.SetSaveCommandsAllowed(!LoadSystemPresetsModeActive);
            PresetsBrowser.Browser.FileBrowser.SetDiskBrowserEnabled(!LoadSystemPresetsModeActive);
            PresetsBrowser.Browser.FileBrowser.NewDirectory.Enabled = !LoadSystemPresetsModeActive;
        }

        private void OnPresetCloseButton(object parameter)
        {
            CloseButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        private void ShowSystemPresets(object parameter)
        {
            // This toggles rather than only showing, so running the command a second time turns
            // system presets mode off.
            ToggleSystemPresetsMode(parameter);
        }

        private bool _racksMode;
        private bool _slotParamsMode;
        private bool _uiActive;
        private bool _loadSystemPresetsModeActive;
    }
}
