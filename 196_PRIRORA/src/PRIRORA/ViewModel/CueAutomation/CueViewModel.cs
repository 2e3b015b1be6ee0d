/*
 * Represents one cue row for display: number, scene name, fade and transition times, group colour,
 * notes, status and preview flags, with settable properties raising PropertyChanged by name. The
 * transition timecode is kept alongside a formatted string that depends on the frame rate of
 * received timecode. Each instance therefore subscribes to that shared setting's ValueChanged
 * event in the constructor and reformats the string when it fires. Dispose removes that
 * subscription, so holders must dispose rows they discard. HasPendingChanges also rewrites
 * SceneName, adding or removing a marker prefix.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    using PRIRORA.DisplayUtils;
    using PRIRORA.NetworkTypes.TimecodeLib;
    using TimecodeLib = PRIRORA.NetworkTypes.TimecodeLib;
    using PRIRORA.RalneRen.Platform.SettingsViewer;
    using PRIRORA.UIFramework;

    public class CueViewModel : ViewModel
    {
        /// <summary>
        /// Used as the transition string whenever the cue has no transition timecode.
        /// </summary>
        private const string DefaultTransitionTimeString = "00:00:00:00";

        public enum CueStatus
        {
            Now, // Current (playing) Cue.
            Next, // Next Cue.
            Selected, // GO pressed but not started.
            Other, // Any other cue.
            Preview, // When in Cue Preview Mode, a Cue selected in preview whilst another cue is live.
        }

        #region Fields

        private string number;
        private string sceneName;
        private double fadeTime;
        private string transitionTimeString;
        private TimecodeLib.Timecode transitionTime;
        /// <summary>
        /// Copied from CueGroupId.GroupId; used as the index into the edit-group LED colour table.
        /// </summary>
        private readonly int groupId;
        private string sceneNotes;
        private CueStatus status;
        /// <summary>
        /// Identity the list code uses to match rows across updates; fixed after construction.
        /// </summary>
        private readonly int uniqueId;
        private double fadeProgressValue;
        private double transitionProgressValue;
        private bool isSelected;
        private bool hasPendingChanges;
        private bool areSceneNotesVisible;
        private bool isLocked;
        private bool isPreviewActiveCue;
        private bool isPreviewModeActive;
        private bool isPreviewActiveCueAlsoPreviewed;

        #endregion // Fields


        #region Constructor

        /// <summary>
        /// Text, times and status go through their property setters and raise PropertyChanged. The
        /// lock, selection, pending-changes and notes-visibility flags are written straight to
        /// fields without notification. The preview mode flag raises a notification only when it is
        /// true, because its setter skips unchanged values.
        /// </summary>
        public CueViewModel(string number, string sceneName, double fadeTime, TimecodeLib.Timecode transitionTime, CueGroupId groupId, string sceneNotes, CueStatus status, int uniqueId, bool isLocked, int previewCueId, bool previewModeEnabled)
        {
            this.Number = number;
            this.SceneName = sceneName;
            this.FadeTime = fadeTime;
            
            // NB TransitionTimeString is always dependent on transitionTime.
            // TransitionTime is updated when the FrameRate is determined, so these can potentially be asynchronous,
            // with transitionTimeString updated later.
            this.SetTransitionTime(transitionTime);
            
            this.groupId = groupId.GroupId;
            this.SceneNotes = sceneNotes;
            this.Status = status;
            this.uniqueId = uniqueId;
            this.isLocked = isLocked;
            this.isSelected = false;
            this.hasPendingChanges = false;
            this.areSceneNotesVisible = false;

            this.IsPreviewModeActive = previewModeEnabled;
            // Compares against uniqueId, which must already be assigned above for this test to
            // work.
            this.IsPreviewActiveCue = previewCueId == this.uniqueId;
            this.IsPreviewActiveCueAlsoPreviewed = false;
            
            // Every instance adds a handler to this shared setting; until Dispose runs, the
            // setting keeps the instance referenced and keeps reformatting its string.
            SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.ValueChanged += this.FrameRateChanged;
        }

        #endregion // Constructor


        #region Properties

        public string Number
        {
            get
            {
                return this.number;
            }

            set
            {
                this.number = value;
                this.OnPropertyChanged("Number");
            }
        }

        public string SceneName
        {
            get
            {
                return this.sceneName;
            }

            set
            {
                this.sceneName = value;
                this.OnPropertyChanged("SceneName");
            }
        }

        public double FadeTime
        {
            get
            {
                return this.fadeTime;
            }

            set
            {
                this.fadeTime = value;
                this.OnPropertyChanged("FadeTime");
            }
        }

        public string TransitionTimeString
        {
            get
            {
                return this.transitionTimeString;
            }

            set
            {
                this.transitionTimeString = value;
                this.OnPropertyChanged("TransitionTimeString");
            }
        }

        /// <summary>
        /// Looked up on each read; no notification is needed because groupId never changes.
        /// </summary>
        public LedColourType GroupIdColour
        {
            get
            {
                return ColourConstants.EditGroupLedColours[this.groupId];
            }
        }

        public string SceneNotes
        {
            get
            {
                return this.sceneNotes;
            }

            set
            {
                this.sceneNotes = value;
                this.OnPropertyChanged("SceneNotes");
            }
        }

        public CueStatus Status
        {
            get
            {
                return this.status;
            }

            // No equality check here: assigning the same status still raises PropertyChanged,
            // unlike the preview flags below.
            set
            {
                this.status = value;
                this.OnPropertyChanged("Status");
            }
        }

        public int UniqueId
        {
            get
            {
                return this.uniqueId;
            }
        }

        public double FadeProgressValue
        {
            get
            {
                return this.fadeProgressValue;
            }

            set
            {
                this.fadeProgressValue = value;
                this.OnPropertyChanged("FadeProgressValue");
            }
        }

        public double TransitionProgressValue
        {
            get
            {
                return this.transitionProgressValue;
            }

            set
            {
                this.transitionProgressValue = value;
                this.OnPropertyChanged("TransitionProgressValue");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public bool HasPendingChanges
        {
            get
            {
                return this.hasPendingChanges;
            }

            set
            {
                // Example with scene name Intro: setting true gives ♦ Intro; setting true again
                // strips the marker first, so it stays ♦ Intro; setting false gives Intro. The
                // strip is tried only when the previous value was true. The SceneName setter
                // raises its own notification as well.
                bool wasPending = this.hasPendingChanges;
                this.hasPendingChanges = value;
                // Any marker added by an earlier true set is removed first, then the marker is
                // prepended once while changes are pending.
                string baseName = wasPending && this.sceneName != null && this.sceneName.StartsWith("♦ ", System.StringComparison.Ordinal) ? this.sceneName.Substring(2) : this.sceneName;
                this.SceneName = this.hasPendingChanges ? "♦ " + baseName : baseName;
                this.OnPropertyChanged("HasPendingChanges");
            }
        }

        public bool AreSceneNotesVisible
        {
            get
            {
                return this.areSceneNotesVisible;
            }

            set
            {
                this.areSceneNotesVisible = value;
                this.OnPropertyChanged("AreSceneNotesVisible");
            }
        }

        public bool IsLocked
        {
            get
            {
                return this.isLocked;
            }

            set
            {
                this.isLocked = value;
                this.OnPropertyChanged("IsLocked");
            }
        }

        public bool IsPreviewActiveCue
        {
            get
            {
                return this.isPreviewActiveCue;
            }

            // Only the constructor sets this, so it reflects the preview cue id the row was built
            // with.
            private set
            {
                if (this.isPreviewActiveCue != value)
                {
                    this.isPreviewActiveCue = value;
                    this.OnPropertyChanged("IsPreviewActiveCue");
                }
            }
        }

        public bool IsPreviewModeActive
        {
            get
            {
                return this.isPreviewModeActive;
            }

            private set
            {
                if (this.isPreviewModeActive != value)
                {
                    this.isPreviewModeActive = value;
                    this.OnPropertyChanged("IsPreviewModeActive");
                }
            }
        }

        public bool IsPreviewActiveCueAlsoPreviewed
        {
            get
            {
                return this.isPreviewActiveCueAlsoPreviewed;
            }
            // The public setter raises PropertyChanged only when the value actually changes.
            set
            {
                if (this.isPreviewActiveCueAlsoPreviewed != value)
                {
                    this.isPreviewActiveCueAlsoPreviewed = value;
                    this.OnPropertyChanged("IsPreviewActiveCueAlsoPreviewed");
                }
            }
        }

        #endregion // Properties


        #region TransitionTime utilities

        /// <summary>
        /// Reformats the stored timecode; the timecode itself is not changed.
        /// </summary>
        private void FrameRateChanged(object sender, System.EventArgs e)
        {
            // Update transition time on frame rate change
            this.SetTransitionTime(transitionTime);
        }

        private void SetTransitionTime(TimecodeLib.Timecode time)
        {
            this.transitionTime = time;
            // The frame rate is read at call time, so the same timecode gives a different string
            // after a rate change. A null timecode gives the default string at any rate.
            this.TransitionTimeString = this.transitionTime != null ? new TimeFromTimecode(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate(), this.transitionTime).ToString() : CueViewModel.DefaultTransitionTimeString;
        }

        #endregion // TransitionTime utilities
        
        #region Disposal

        /// <summary>
        /// The try/finally makes base.Dispose run even if removing the handler throws; the handler
        /// is removed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.ValueChanged -= this.FrameRateChanged;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        
        #endregion // Disposal
    }
}
