/*
 * Edits the selected cue's trigger timecode through four wrapping fields for hours, minutes,
 * seconds and frames. When a different cue is selected, the fields are loaded from that cue's
 * trigger time, or zeroed if it has none. Apply sends them back through the updater, keeping the
 * cue's current arm and one-shot flags. ToggleArm and ToggleOneShot flip those flags through the
 * same updater. The frame field's upper bound follows the received-timecode frame rate setting and
 * is updated whenever that setting changes.
 */
using System;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class TriggerTimeViewModel : CueDetailsPanelViewModel
    {
        private readonly IUpdatesCueTriggerTime cueTriggerUpdater;

        public TriggerTimeViewModel(IReportsCueListSelected cueSelectedReporter, IUpdatesCueTriggerTime cueTriggerUpdater) : base(cueSelectedReporter)
        {
            this.cueTriggerUpdater = cueTriggerUpdater;

            this.SelectableViewControls = new System.Collections.Generic.Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                { "TriggerTimeSelected", this.Selected = new LedSwitchAssignerControlViewModel() },
            };


            // Timecode is also the control built under the name "CurrentTimecode" in Load.
            this.AddChildren(this.Timecode = new TimecodeAssignerControlViewModel());


            this.Hours = new NumberInRangePropertyViewModel(0, 23) { Wrap = true, LongLegend = "Hours" };
            this.Minutes = new NumberInRangePropertyViewModel(0, 59) { Wrap = true, LongLegend = "Minutes" };
            this.Seconds = new NumberInRangePropertyViewModel(0, 59) { Wrap = true, LongLegend = "Seconds" };
            // The highest frame number is the frame rate minus one; for example, 25 frames per
            // second gives a range of 0 to 24.
            this.Frames = new NumberInRangePropertyViewModel(0, SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate().FramesPerSecond - 1) { Wrap = true, LongLegend = "Frame Rate" };

            // Keeps the Frames bound in step when the received frame rate setting changes.
            SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.ValueChanged += this.OnFrameRateChanged;
        }

        #region Timecode control

        private LedSwitchAssignerControlViewModel selected;
        public LedSwitchAssignerControlViewModel Selected
        {
            get
            {
                return this.selected;
            }
            private set
            {
                this.selected = value;
            }
        }

        private TimecodeAssignerControlViewModel timecode;
        public TimecodeAssignerControlViewModel Timecode
        {
            get
            {
                return this.timecode;
            }
            private set
            {
                this.timecode = value;
            }
        }

        private NumberInRangePropertyViewModel hours;
        public NumberInRangePropertyViewModel Hours
        {
            get
            {
                return this.hours;
            }
            private set
            {
                this.hours = value;
            }
        }

        private NumberInRangePropertyViewModel minutes;
        public NumberInRangePropertyViewModel Minutes
        {
            get
            {
                return this.minutes;
            }
            private set
            {
                this.minutes = value;
            }
        }

        private NumberInRangePropertyViewModel seconds;
        public NumberInRangePropertyViewModel Seconds
        {
            get
            {
                return this.seconds;
            }
            private set
            {
                this.seconds = value;
            }
        }

        private NumberInRangePropertyViewModel frames;
        public NumberInRangePropertyViewModel Frames
        {
            get
            {
                return this.frames;
            }
            private set
            {
                this.frames = value;
            }
        }


        #endregion

        /// <summary>
        /// False when there is no reporter, no selected cue or no trigger time; OneShot below
        /// follows the same rule.
        /// </summary>
        public bool Armed
        {
            get
            {
                if (this.m_cueSelectedReporter == null || this.m_cueSelectedReporter.SelectedCue == null || this.m_cueSelectedReporter.SelectedCue.TriggerTime == null)
                {
                    return false;
                }
                return this.m_cueSelectedReporter.SelectedCue.TriggerTime.Armed;
            }
        }

        public bool OneShot
        {
            get
            {
                if (this.m_cueSelectedReporter == null || this.m_cueSelectedReporter.SelectedCue == null || this.m_cueSelectedReporter.SelectedCue.TriggerTime == null)
                {
                    return false;
                }
                return this.m_cueSelectedReporter.SelectedCue.TriggerTime.OneShot;
            }
        }

        public void Apply()
        {
            // Every field range fits in a byte, so the casts keep the values as shown in the
            // fields.
            Timecode time = new Timecode(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate(), (byte)(this.Hours.Value), (byte)(this.Minutes.Value), (byte)(this.Seconds.Value), (byte)(this.Frames.Value));
            // The cue's current Armed and OneShot values are passed through, so applying a time
            // leaves both flags as they were.
            this.cueTriggerUpdater.SetTriggerTime(new TimecodeInputActionEventArgs(time, this.Armed, this.OneShot));
        }

        /// <summary>
        /// Only the local fields are reset; nothing is sent to the updater.
        /// </summary>
        public void ClearTime()
        {
            this.Hours.Value = 0;
            this.Minutes.Value = 0;
            this.Seconds.Value = 0;
            this.Frames.Value = 0;
        }

        #region Event Handling
        /// <summary>
        /// Id of the cue whose time was last loaded into the fields, or null when no cue was
        /// selected.
        /// </summary>
        private int? currentId;
        protected override void CueSelected_OnCueChanged(object sender, EventArgs eventArgs)
        {
            int? selectedId = this.m_cueSelectedReporter?.SelectedCue?.UniqueId;
            // The fields are reloaded only when the selected cue's id differs from the stored one,
            // or when none is stored, so re-reporting the same cue keeps unapplied edits. Example:
            // cue 7 with hours edited, then cue 7 reported again, keeps the edit; cue 9 reloads
            // the fields.
            if (!currentId.HasValue || selectedId != currentId)
            {
                currentId = selectedId;

                if (this.m_cueSelectedReporter == null || this.m_cueSelectedReporter.SelectedCue == null || this.m_cueSelectedReporter.SelectedCue.TriggerTime == null)
                {
                    ClearTime();
                }
                else
                {
                    TimeFromTimecode time = new TimeFromTimecode(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate(), this.m_cueSelectedReporter.SelectedCue.TriggerTime.Timecode);
                    this.Hours.Value = time.Hours;
                    this.Minutes.Value = time.Minutes;
                    this.Seconds.Value = time.Seconds;
                    this.Frames.Value = time.Frames;
                }
            }

            // The flags are re-raised on every call, even when the fields were not reloaded.
            OnPropertyChanged("Armed");
            OnPropertyChanged("OneShot");
        }

        public void ToggleArm()
        {
            // A cue with no trigger time first gets a zero time that is neither armed nor
            // one-shot, so there is a trigger for the enable request to act on.
            if (m_cueSelectedReporter == null || m_cueSelectedReporter.SelectedCue == null || m_cueSelectedReporter.SelectedCue.TriggerTime == null)
            {
                Timecode time = new Timecode(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate(), 0, 0, 0, 0);
                cueTriggerUpdater.SetTriggerTime(new TimecodeInputActionEventArgs(time, false, false));
            }
            // The new state is the inverse of Armed as read at this point, so for a cue that had
            // no trigger time this reads false and requests arming.
            cueTriggerUpdater.SetTriggerTimeEnable(!Armed);
        }

        public void ToggleOneShot()
        {
            cueTriggerUpdater.SetTriggerTimeOneShot(!OneShot);
        }
        #endregion

        public override void Load()
        {
            base.Load();

            // The timecode control is built inside this scope, and the scope is disposed as soon
            // as building finishes.
            using (var scope = new AssignerScope { Regularity = PRIRORA.NetworkTypes.AssignerRegularity.SINGLETON, Regular = 1, Index = 0, NamePrefix = "TriggerTimer." })
            {
                LoadAllScopedChildren(scope);

                scope.BuildAssignerControls(
                    new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>()
                    {
                        { this.Timecode, "CurrentTimecode" },
                    });
            }
        }

        private void OnFrameRateChanged(object sender, EventArgs e)
        {
            // Only the upper bound is updated, for example to 29 when the rate becomes 30 frames
            // per second.
            this.Frames.MaxValue = SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate().FramesPerSecond - 1;
        }
    }
}
