/*
 * View models for a presets manager: a table of filter cells that hold a check state or a text
 * value, and a container that joins a presets browser and a filter view model around one shared
 * argument builder and section/regularity filter. Selecting a section or a regularity pushes the
 * value into both the filter and the builder. The builder's parameter-change event then refreshes
 * the browser's title and whether presets are available. Changes to the highlighted file and to
 * the filter options recompute which load and save commands the browser allows, and a command
 * toggles the UI's active flag, which is forced off whenever presets become unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.UIFramework.PresetsBrowser;
using PRIRORA.ViewModel.Helper;
using PRIRORA.ViewModel.MenuLists;

namespace PRIRORA.ViewModel.Presets {
    /// <summary>
    /// Base for all preset filter table cells.
    /// </summary>
    public abstract class PresetFilterTableCell : PRIRORA.UIFramework.ViewModel {
        /// <summary>
        /// Type tag fixed by the subclass: the two subclasses here pass "bool" and "string".
        /// </summary>
        private readonly string cellType;
        private readonly int columnIndex;
        private readonly bool isColumnHeader;
        private bool isEnabled;

        protected PresetFilterTableCell(string type, int columnIndex, bool isColumnHeader, bool enabled) {
            cellType = type;
            this.columnIndex = columnIndex;
            this.isColumnHeader = isColumnHeader;
            // Goes through the setter, so a cell created enabled raises a PropertyChanged for
            // Enabled during construction, while one created disabled raises nothing because
            // isEnabled starts false.
            Enabled = enabled;
        }

        public string CellType => cellType;

        public int ColumnIndex => columnIndex;

        public bool IsColumnHeader => isColumnHeader;

        public bool Enabled {
            get { return isEnabled; }
            // Only code in the same assembly can enable or disable a cell, and assigning the
            // current value raises no notification.
            internal set {
                if (isEnabled == value) {
                    return;
                }
                isEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }
    }

    /// <summary>
    /// Preset filter table cell managing a single FilterState.
    /// </summary>
    public class PresetFilterBoolCell : PresetFilterTableCell {
        private PathPresetsFilterViewModel.FilterState cellValue;
        private bool canRecall;
        private readonly PresetUISection presetUiSection;
        private readonly PathPresetsFilterViewModel.FilterType filterType;

        public PresetFilterBoolCell(PathPresetsFilterViewModel.FilterState value, int columnIndex, bool enabled, bool canRecall, PresetUISection section, PathPresetsFilterViewModel.FilterType filterType)
            : base("bool", columnIndex, false, enabled) {
            cellValue = value;
            this.canRecall = canRecall;
            presetUiSection = section;
            this.filterType = filterType;
        }

        public PathPresetsFilterViewModel.FilterState CellValue {
            get { return cellValue; }
            set {
                // The equality guard keeps bindings from seeing a change notification when the
                // state is re-assigned unchanged.
                if (cellValue == value) {
                    return;
                }

                cellValue = value;
                OnPropertyChanged("CellValue");
            }
        }

        public bool IsChecked {
            // Checked for every state except False, so ImposeTrue and True both show as checked.
            get { return CellValue != PathPresetsFilterViewModel.FilterState.False; }
            // Writing IsChecked only sets CellValue, so the change notification raised is for
            // CellValue, not for IsChecked.
            set { ToggleState(value); }
        }

        public bool CanRecall {
            get { return canRecall; }
            set {
                if (canRecall == value) {
                    return;
                }

                canRecall = value;
                OnPropertyChanged("CanRecall");
            }
        }

        /// <summary>
        /// Section this cell belongs to, visible only within the assembly.
        /// </summary>
        internal PresetUISection PresetUiSection => presetUiSection;

        public PathPresetsFilterViewModel.FilterType CellFilterType => filterType;

        private void ToggleState(bool isChecked) {
            // A ticked cell becomes the user's choice (True) and an unticked one False, whatever
            // it held before.
            CellValue = isChecked ? PathPresetsFilterViewModel.FilterState.True : PathPresetsFilterViewModel.FilterState.False;
        }
    }

    /// <summary>
    /// Preset filter table cell managing a string value.
    /// </summary>
    public class PresetFilterStringCell : PresetFilterTableCell {
        private string cellValue;

        public PresetFilterStringCell(string value, int columnIndex, bool enabled, bool isColumnHeader = false)
            : base("string", columnIndex, isColumnHeader, enabled) {
            cellValue = value;
        }

        public string CellValue {
            get { return cellValue; }
            set {
                // Compares string contents, so assigning an equal but different string instance
                // raises no notification.
                if (cellValue.Equals(value)) {
                    return;
                }

                cellValue = value;
                OnPropertyChanged("CellValue");
            }
        }
    }

    /// <summary>
    /// Presets manager container view model.
    /// </summary>
    public class PathPresetsViewModel : ContainerViewModel, ILoadsInAssignerScope {
        /// <summary>
        /// Last section passed to SetAvailableSection; comparing against it lets a repeated
        /// selection skip rebuilding the filters.
        /// </summary>
        private PresetUISection availableSection;
        /// <summary>
        /// Shared with both child view models; its BuilderParametersChanged event drives the title
        /// and availability updates.
        /// </summary>
        private readonly PathPresetsArgBuilder argBuilder;
        private readonly SectionAndRegularityFilter sectionFilter;
        private string currentPresetsName;
        private bool presetsAvailable;
        /// <summary>
        /// Its setter raises no notification, so every place that changes it raises "UiActive"
        /// itself.
        /// </summary>
        private bool uiActive;
        private readonly PresetsBrowserViewModel presetsBrowser;
        private readonly PathPresetsFilterViewModel presetsFilters;
        private readonly ICommand toggleActiveCommand;

        public PathPresetsViewModel() {
            argBuilder = new PathPresetsArgBuilder();
            sectionFilter = new SectionAndRegularityFilter();

            // The children are created inline so the browser and the filters work on the same
            // builder instance.
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
                {
                    presetsBrowser = new PresetsBrowserViewModel(argBuilder, sectionFilter),
                    presetsFilters = new PathPresetsFilterViewModel(argBuilder)
                });

            // Save commands start disabled and are only enabled later through
            // OnFilterOptionsChanged when the filters report CanSavePreset.
            PresetsBrowser.LoadSaveButtons.SetSaveCommandsAllowed(false);

            // Drive-space updates come from a shared singleton and are forwarded to the browser's
            // disk view.
            SystemDriveSpaceViewModel.Instance.DriveSpacedChanged += OnDriveSpaceChanged;
            toggleActiveCommand = new SimpleCommand {
                ExecuteDelegate = ExecuteToggleActive
            };
            PresetsBrowser.Notes.HighlightedItemChanged += OnHighlightedItemChanged;
            PresetsFilters.FilterOptionsChanged += OnFilterOptionsChanged;
            argBuilder.BuilderParametersChanged += OnBuilderParametersChanged;
        }

        public bool PresetsAvailableForSectionAndRegularity {
            get { return presetsAvailable; }
            private set {
                if (presetsAvailable != value) {
                    presetsAvailable = value;
                    OnPropertyChanged("PresetsAvailableForSectionAndRegularity");
                }
            }
        }

        public string CurrentPresetsName {
            get { return currentPresetsName; }
            private set {
                if (value != currentPresetsName) {
                    currentPresetsName = value;
                    OnPropertyChanged("CurrentPresetsName");
                }
            }
        }

        public bool UiActive {
            get { return uiActive; }
            private set { uiActive = value; }
        }

        public PresetsBrowserViewModel PresetsBrowser => presetsBrowser;

        public PathPresetsFilterViewModel PresetsFilters => presetsFilters;

        public ICommand ToggleActiveCommand => toggleActiveCommand;

        public void SetAvailableSection(PresetUISection sectionSelected, string curName) {
            // The display name is refreshed on every call, even when the section is unchanged and
            // the method returns early.
            CurrentPresetsName = curName + " Presets";
            if (availableSection == sectionSelected) {
                return;
            }

            availableSection = sectionSelected;
            UpdateSectionFilters();
        }

        /// <summary>
        /// The regularity goes to both the browse filter and the argument builder so the two stay
        /// in step.
        /// </summary>
        public void SetCurrentRegularityAndRegular(RegularityRegularValueEventArgs e) {
            sectionFilter.SetRegularityFilter(e.Regularity);
            argBuilder.SetRegularityAndRegular(e);
        }

        /// <summary>
        /// Builds the browser's assigner controls under the key "PathPresetsBrowser", then loads
        /// the filter view model.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope) {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                    {PresetsBrowser, "PathPresetsBrowser"},
                });
            ((PRIRORA.UIFramework.ViewModel)PresetsFilters).Load();
        }

        /// <summary>
        /// Applies the section to the filter and builder first, then builds the list of sections
        /// the filters may offer, always starting with the selected one.
        /// </summary>
        private void UpdateSectionFilters() {
            ApplySection(availableSection);

            var list = new List<PresetUISection> { availableSection };

            // Example: selecting PathSelect gives the list [PathSelect, StereoLink, StereoOrder],
            // while any section not matched here gives a list holding only itself.
            if (availableSection == PresetUISection.ConsoleRegisterFile) {
                // Allow all valid section filters for a register file so it can be loaded into sections
                list.AddRange(PresetUISectionEx.GetValidPresetUISections());
            } else if (availableSection == PresetUISection.PathSelect) {
                list.Add(PresetUISection.StereoLink);
                list.Add(PresetUISection.StereoOrder);
            }
            else if (availableSection == PresetUISection.RemoteFocusBusCp150
                     && PresetUISectionEx.IsPresetUISectionValidForConsoleFamily(
                         PresetUISection.AuditorHaloConfig)) {
                list.Add(PresetUISection.AuditorHaloConfig);
            }
            else if (availableSection == PresetUISection.RemoteFocusBusCs18
                     && PresetUISectionEx.IsPresetUISectionValidForConsoleFamily(
                         PresetUISection.RemoteFocusBusCs18Expander)) {
                list.Add(PresetUISection.RemoteFocusBusCs18Expander);
            }
            PresetsFilters.RestrictAvailableSections(list);
        }

        private void ToggleUiActive() {
            // The setter does not notify, so the change is announced on the next line.
            UiActive = !UiActive;
            OnPropertyChanged("UiActive");
        }

        private void ApplySection(PresetUISection section) {
            sectionFilter.SetSectionFilter(section);
            argBuilder.SetSection(section);
        }

        private void UpdatePresetsAvailability() {
            // An Unknown section makes presets unavailable whatever the regularity, because the &&
            // skips the regularity check.
            var available = argBuilder.CurSection != PresetUISection.Unknown && IsSectionAvailableForRegularity();
            PresetsAvailableForSectionAndRegularity = available;

            // An active UI cannot stay active once presets stop being available, so it is switched
            // off and the change announced.
            if (UiActive && !PresetsAvailableForSectionAndRegularity) {
                UiActive = false;
                OnPropertyChanged("UiActive");
            }

            // Save-as permission depends on the current state, so it is recomputed after every
            // availability change.
            UpdateSaveAsAllowed();
        }

        private void OnDriveSpaceChanged(object sender, EventArgs e) {
            // Any other EventArgs type is ignored.
            if (e is DriveSpaceInfoValueEventArgs driveSpace) {
                PresetsBrowser.Browser.FileBrowser.DiskBrowser.UpdateDiskSpace(driveSpace);
            }
        }

        private bool IsSectionAvailableForRegularity() {
            // Slave regularities and DAW or OSC control paths are rejected before the builder is
            // asked; only other regularities reach its own check.
            if (AssignerRegularityHelper.IsSlaveRegularity(argBuilder.CurRegularity)) {
                return false;
            }

            if (PathRegularityConfig.IsDawControlPath(argBuilder.CurRegularity)
                || PathRegularityConfig.IsOscControlPath(argBuilder.CurRegularity)) {
                return false;
            }
            return argBuilder.IsPresetSectionAvailableForRegularity();
        }

        private void OnHighlightedItemChanged(object sender, EventArgs e) {
            // The filters are updated from the newly highlighted file's metadata first, because
            // the save-as decision below reads CanSavePreset from them.
            PresetsFilters.UpdateUiFromSelectedFileMetadata(PresetsBrowser.CurrentFileMetadata);
            UpdateSaveAsAllowed();
        }

        private void OnBuilderParametersChanged(object sender, EventArgs e) {
            // Updates the browser title from the builder's current section before recomputing
            // availability.
            PresetsBrowser.UpdateUiProperties(PresetUISectionEx.FullDisplayName(argBuilder.CurSection));
            UpdatePresetsAvailability();
        }

        /// <summary>
        /// Decides whether Save As is allowed. With no path-preset metadata, it follows
        /// CanSavePreset. For files saved with a register-file or path-select section it also
        /// follows CanSavePreset. Otherwise it is allowed only when saving is possible and the
        /// current regularity differs from the saved one.
        /// </summary>
        private void UpdateSaveAsAllowed()
        {

            if (PresetsBrowser.CurrentFileMetadata is PathPresetFileMetadata fileMetadata)
            {
                if (fileMetadata.SavedPresetUISectionList.Contains(PresetUISection.ConsoleRegisterFile)
                    || fileMetadata.SavedPresetUISectionList.Contains(PresetUISection.PathSelect))
                {
                    PresetsBrowser.LoadSaveButtons.SetOnlySaveAsCommandAllowed(PresetsFilters.CanSavePreset);
                }
                else if (PresetsFilters.CanSavePreset)
                {
                    // Example: CanSavePreset is true and the file was saved under the current
                    // regularity, so the comparison is false and Save As stays disabled.
                    PresetsBrowser.LoadSaveButtons.SetOnlySaveAsCommandAllowed(
                        argBuilder.CurRegularity != fileMetadata.SavedPresetPathRegularity);
                }
                else
                {
                    PresetsBrowser.LoadSaveButtons.SetOnlySaveAsCommandAllowed(false);
                }
            }
            else
            {
                PresetsBrowser.LoadSaveButtons.SetOnlySaveAsCommandAllowed(PresetsFilters.CanSavePreset);
            }
        }

        /// <summary>
        /// A filter change recomputes Save As, blocks loading when the filters forbid it, enables
        /// or disables the save commands, and passes the dynamics-conversion choice to the builder.
        /// </summary>
        private void OnFilterOptionsChanged(object sender, EventArgs e) {
            UpdateSaveAsAllowed();
            PresetsBrowser.LoadSaveButtons.LoadInhibited = !PresetsFilters.CanLoadPreset;
            PresetsBrowser.LoadSaveButtons.SetSaveCommandsAllowed(PresetsFilters.CanSavePreset);
            argBuilder.SetDynamicsCrossloading(PresetsFilters.DynamicsConversionRequested);
        }

        private void ExecuteToggleActive(object parameter) {
            ToggleUiActive();
        }
    }

    /// <summary>
    /// List item for a preset section, whose shown name is the section's full display name.
    /// </summary>
    public class PresetElemTypeSelection : DisplayItem {
        private PresetUISection pathElem;

        public PresetElemTypeSelection(PresetUISection elem) {
            pathElem = elem;
            m_name = PresetUISectionEx.FullDisplayName(elem);
        }

        public PresetUISection PathElem => pathElem;
    }
}
