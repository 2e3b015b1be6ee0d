/*
 * Holds the source path for a path copy-paste and tracks whether copying is active. It checks the
 * source with PathCopyPasteUtils and passes it to the BusFeedCopyPaste child. Paste requests go to
 * the CopyPathSettings or BusFeedCopyPaste child. BeginCopy enters a copy mode and EndCopy leaves
 * it; in SingleCopy mode, any paste also ends it. Each mode change raises CopyModeChanged and
 * refreshes a copy LED through an assigner function. LoadInScope creates the helper controls and
 * that LED function; until it runs they are null, and LED updates are skipped.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

using PRIRORA.ViewModel.ChannelCopy;

namespace PRIRORA.ViewModel
{
    public class PathCopyViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public PathCopyViewModel()
        {
            // These are the only places the two children are assigned, so after construction both
            // are non-null for the lifetime of the object.
            AddChildren(CopyPathSettings = new CopyPathSettingsViewModel(),
                        BusFeedCopyPaste = new BusFeedCopyPasteViewModel());
        }

        private CopyMode currentCopyMode;
        public CopyMode CopyMode
        {
            get { return currentCopyMode; }
            private set
            {
                // Setting the current mode again raises neither CopyModeChanged nor a property
                // notification.
                if (currentCopyMode == value) return;
                currentCopyMode = value;

                // Listeners to CopyModeChanged are notified before the binding notification for
                // CopyMode.
                RaiseCopyModeChanged();
                OnPropertyChanged(nameof(CopyMode));
            }
        }

        /// <summary>
        /// True for every mode except None; this drives the LED state in UpdateCopyEnabledStatus.
        /// </summary>
        public bool CopyIsEnabled { get { return CopyMode != CopyMode.None; } }


        private RegularityRegularValueEventArgs sourcePath;
        public RegularityRegularValueEventArgs SourcePath
        {
            get { return sourcePath; }
            set
            {
                // Paths are compared by Regularity and Regular, not by reference, so a new args
                // object naming the same path is ignored. Setting null, or setting any value while
                // the current one is null, always runs the updates below.
                if (sourcePath != null &&
                    value != null &&
                    value.Regularity == sourcePath.Regularity &&
                    value.Regular == sourcePath.Regular) return;
                sourcePath = value;

                // The name is cleared and reassigned first, then validity is recomputed, then the
                // bus-feed child receives the same stored object.
                UpdateSourcePathNameAssignment();
                UpdateSourcePathIsValid();
                BusFeedCopyPaste.Source = sourcePath;

                OnPropertyChanged(nameof(SourcePath));
            }
        }

        private bool sourcePathIsValid;
        public bool SourcePathIsValid
        {
            get { return sourcePathIsValid; }
            private set
            {
                if (sourcePathIsValid == value) return;
                sourcePathIsValid = value;

                OnPropertyChanged(nameof(SourcePathIsValid));
            }
        }

        private string sourcePathName;
        public string SourcePathName
        {
            get { return sourcePathName; }
            private set
            {
                if (sourcePathName == value) return;
                sourcePathName = value;

                OnPropertyChanged(nameof(SourcePathName));
            }
        }


        private RegularityRegularValueEventArgs destCopyPath;
        public RegularityRegularValueEventArgs DestCopyPath
        {
            get { return destCopyPath; }
            private set
            {
                // Unlike SourcePath this compares references, so every new args object from the
                // assigner is stored and notified.
                if (destCopyPath == value) return;
                destCopyPath = value;

                OnPropertyChanged(nameof(DestCopyPath));
            }
        }

        private CopyPathSettingsViewModel copyPathSettings;
        public CopyPathSettingsViewModel CopyPathSettings
        {
            get { return copyPathSettings; }
            private set { copyPathSettings = value; }
        }

        private BusFeedCopyPasteViewModel busFeedCopyPaste;
        public BusFeedCopyPasteViewModel BusFeedCopyPaste
        {
            get { return busFeedCopyPaste; }
            private set { busFeedCopyPaste = value; }
        }


        /// <summary>
        /// Created in CreateHelperCtrl; null until LoadInScope has run.
        /// </summary>
        private AssignerFunction copyEnabledStatusAssignerFunction;
        private AssignerFunction CopyEnabledStatusAssignerFunction
        {
            get { return copyEnabledStatusAssignerFunction; }
            set { copyEnabledStatusAssignerFunction = value; }
        }

        private AutoEventAssignerControl sourcePathNameControl;
        private AutoEventAssignerControl SourcePathNameControl
        {
            get { return sourcePathNameControl; }
            set { sourcePathNameControl = value; }
        }

        private AutoEventAssignerControl destCopyPathControl;
        private AutoEventAssignerControl DestCopyPathControl
        {
            get { return destCopyPathControl; }
            set { destCopyPathControl = value; }
        }


        private void OnSourcePathNameDisplayChanged(object sender, ValueEventArgs e)
        {
            // Only NameDisplayValueEventArgs carry the label; other display values are ignored.
            // The long name is applied inside UpdateUI.
            var displayEvent = e as NameDisplayValueEventArgs;
            if (displayEvent != null)
                UpdateUI(() => { SourcePathName = displayEvent.LongName; }, false);
        }

        private void OnDestCopyPathDisplayChanged(object sender, ValueEventArgs e)
        {
            // DestCopyPath is set only here, from display events of the ChannelCopyAssignment
            // helper control.
            var pathEvent = e as RegularityRegularValueEventArgs;
            if (pathEvent != null)
                UpdateUI(() => { DestCopyPath = pathEvent; }, false);
        }

        private void UpdateSourcePathNameAssignment()
        {
            // Clearing first means an invalid or changed source never shows the old label; a new
            // name only appears when the helper control reports one.
            SourcePathName = string.Empty;

            var sourcePath = SourcePath;
            if (PathCopyPasteUtils.DescribesValidPathForCopyPaste(sourcePath))
            {
                // For a valid source, the helper control is bound to the "PathLabel" function of
                // that path at index 0, so its display events bring the path's name.
                AssignerLib.Assigner.TheAssigner.AssignByName(SourcePathNameControl, "PathLabel", sourcePath.Regularity, sourcePath.Regular, 0, AssignerFunctionLocation.Strip);
            }
            else
            {
                // For an invalid or null source, the helper control is bound to a "No Function" id
                // instead, detaching it from any path label.
                AssignerLib.Assigner.TheAssigner.AssignById(SourcePathNameControl, new FunctionId("No Function", AssignerRegularity.NoFunction, 0, 0), AssignerFunctionLocation.StripNeverLatch);
            }
        }

        private void UpdateSourcePathIsValid()
        {
            SourcePathIsValid = PathCopyPasteUtils.DescribesValidPathForCopyPaste(SourcePath);
        }
        
        public bool BeginCopy(CopyMode copyMode)
        {
            // Fails without changing anything when asked for None or when the current source is
            // not a valid copy-paste path.
            if (copyMode == CopyMode.None)
                return false;

            if (SourcePathIsValid == false)
                return false;

            // True only when a copy is already active and a different mode is requested. The LED
            // is already on then, so it is not resent. Requesting the active mode again leaves the
            // mode unchanged but resends On.
            var changeInProgress = CopyIsEnabled && copyMode != CopyMode;
            CopyMode = copyMode;

            if (!changeInProgress)
                UpdateCopyEnabledStatus();

            return true;
        }

        public bool EndCopy()
        {
            // Returns false when no copy is active, so callers can tell whether anything ended.
            if (CopyMode == CopyMode.None)
                return false;

            CopyMode = CopyMode.None;
            UpdateCopyEnabledStatus();

            return true;
        }

        public bool PasteSettingsToPath(System.Collections.Generic.IEnumerable<AutoSection> autoSections, 
            RegularityRegularValueEventArgs destPath)
        {
            // A single copy ends before the paste runs, so the mode is left even if the paste then
            // fails.
            if (CopyMode == CopyMode.SingleCopy)
                EndCopy();

            // The source is not rechecked here; CopyPathSettings receives whatever SourcePath
            // currently holds.
            var sourcePath = SourcePath;
            if (CopyPathSettings.PasteSettingsToPath(sourcePath, destPath, autoSections) == false)
                return false;

            return true;
        }

        public bool PasteBusContributionsToPath(System.Collections.Generic.IEnumerable<AssignerRegularity> busRoutingSourceRegularities, 
            RegularityRegularValueEventArgs destPath)
        {
            if (CopyMode == CopyMode.SingleCopy)
                EndCopy();

            // The destination is passed on; the child already holds the source from the SourcePath
            // setter.
            if (BusFeedCopyPaste.PasteBusFeeds(busRoutingSourceRegularities, destPath) == false)
                return false;

            return true;
        }

        private void UpdateCopyEnabledStatus()
        {
            // Skipped before LoadInScope, so mode changes made earlier do not reach the LED until
            // the next update.
            if (CopyEnabledStatusAssignerFunction == null)
                return;

            // On while any copy mode is active, Off after EndCopy.
            CopyEnabledStatusAssignerFunction.SendToDisplays(CopyIsEnabled
                ? LedValueEventArgs.On
                : LedValueEventArgs.Off);
        }

        public void LoadInScope(AssignerScope scope)
        {
            // Each child builds its own assigner controls under the given name within this scope.
            scope.BuildAssignerControls(
                new System.Collections.Generic.Dictionary
                <IBuildsAssignerControl, string>
                {
                    { CopyPathSettings, "PathSettingsCopyPaste" },
                    { BusFeedCopyPaste, "BusFeedCopyPaste" }
                });
            // Runs after the children are built; only this step creates the helper controls and
            // the LED function.
            CreateHelperCtrl(scope);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void CreateHelperCtrl(AssignerScope scope)
        {
            // Helper control for the source label. Its binding changes in
            // UpdateSourcePathNameAssignment, and its display events set SourcePathName.
            SourcePathNameControl =
                new AutoEventAssignerControl(
                    "CopyPathName_HelperCtrl", AssignerRegularity.CopyPathName,
                    0, 0);
            SourcePathNameControl.DisplayChanged += OnSourcePathNameDisplayChanged;

            // Helper control whose display events supply the destination path for DestCopyPath.
            DestCopyPathControl =
                new AutoEventAssignerControl(
                    "ChannelCopyAssignment",
                    AssignerRegularity.ChannelCopyAssignment,
                    0, 0);
            DestCopyPathControl.DisplayChanged += OnDestCopyPathDisplayChanged;

            // The LED function uses the scope's own regularity, regular and index, so each scope
            // drives its own copy LED.
            CopyEnabledStatusAssignerFunction =
                new ReadonlyLedAssignerFunction(
                    "CopyModeLed",
                    scope.Regularity,
                    scope.Regular,
                    scope.Index,
                    LedStatus.OneColourFlashRed);
        }


        public event System.EventHandler CopyModeChanged;
        private void RaiseCopyModeChanged()
        {
            // Raised only from the CopyMode setter, and only when the mode actually changes.
            CopyModeChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
