/*
 * Represents one row of the cue list: a display snapshot of a single cue, keyed by a fixed unique
 * id, that turns button clicks into calls on injected updaters. UpdateCueListItemFromEventArgs
 * copies values from cue and navigator event args into privately set properties. Most setters
 * raise PropertyChanged only on a real change, and derived string or colour properties are raised
 * together with their source. Timecode strings are formatted with the frame rate read from the
 * shared settings viewer each time they are read, and a frame rate change re-raises both strings.
 * Commands check the section handler's bypass flags or the modifier reporter's edit mode before
 * forwarding the unique id.
 */
using PRIRORA.GUIUtils.Collections;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.ViewModel.CueAutomation;
using System;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.DisplayUtils;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class CueListItemViewModel : UIFramework.ViewModel
    {
        #region Constants

        public static string EventUncheckedImagePath => "EventUnchecked.png";

        public static string EventCheckedImagePath => "EventChecked.png";

        public static string EventArmedUncheckedImagePath => "EventArmedUnchecked.png";

        public static string EventArmedCheckedImagePath => "EventArmedChecked.png";

        #endregion //Constants

        #region Fields

        /// <summary>
        /// Set once in the constructor. Every command sends it to an updater, and updates compare
        /// it with the navigator's cue ids.
        /// </summary>
        private readonly int uniqueId;
        private IReportsAutomationModifiers automationModifierReporter;
        private IHandlesCueListSections cueListSectionHandler;
        private string number;
        private string sceneName;
        private bool skip;
        private Timecode triggerTime;
        private bool triggerArmed;
        private bool triggerOneShot;
        private bool triggerFired;
        /// <summary>
        /// Replaced by a new wrapper on every update, and its setter has no equality check, so
        /// PropertyChanged fires on each update even when the actions did not change.
        /// </summary>
        private SafeDictionaryIndexer<int, InputActionEventArgs> inputActions;
        /// <summary>
        /// Copied from the shared input actions list singleton rather than from the cue, so every
        /// row holds the same index after an update.
        /// </summary>
        private int inputActionSelected;
        private SafeDictionaryIndexer<int, OutputActionEventArgs> outputActions;
        private int outputActionSelected;
        private double fadeTime;
        private double fadeProgress;
        private Timecode transitionTime;
        private double transitionProgress;
        private int groupId;
        private bool isSelected;
        private bool isCurrent;
        private bool isEditing;
        private bool hasChanges;
        private bool isLocked;
        private bool groupActive;
        private bool isPreviewSelected;
        private bool isPreviewActiveCue;
        private bool isPreviewModeActive;
        /// <summary>
        /// Kept readonly: used by the select, fire, skip, lock and renumber commands.
        /// </summary>
        private readonly IUpdatesCueListSelected cueListSelectedUpdater;
        private readonly IUpdatesCueInformation cueInfoUpdater;

        #endregion //Fields

        #region Constructors

        public CueListItemViewModel(
            IUpdatesCueListSelected selectedUpdater,
            IUpdatesCueInformation cueInfoUpdater,
            IReportsAutomationModifiers automationModifierReporter,
            IHandlesCueListSections cueListSectionHandler,
            int uniqueId)
        {
            this.cueListSelectedUpdater = selectedUpdater;
            this.cueInfoUpdater = cueInfoUpdater;
            this.AutomationModifierReporter = automationModifierReporter;
             this.CueListSectionHandler = cueListSectionHandler;
            this.uniqueId = uniqueId;

            // The subscription is on a static settings object, so a frame rate change reaches
            // every row and re-raises its timecode strings.
            SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.ValueChanged += OnTimecodeFrameRateChanged;
        }

        #endregion //Constructors

        #region Properties

        public IReportsAutomationModifiers AutomationModifierReporter
        {
            get { return automationModifierReporter; }
            private set
            { automationModifierReporter = value; OnPropertyChanged(nameof(AutomationModifierReporter)); }
        }

        public IHandlesCueListSections CueListSectionHandler
        {
            get { return cueListSectionHandler; }
            private set
            { cueListSectionHandler = value; OnPropertyChanged(nameof(CueListSectionHandler)); }
        }

        public int UniqueId
        {
            get { return uniqueId; }
        }

        public string Number
        {
            get { return number; }
            private set
            {
                // The static string.Equals compares ordinally and accepts nulls, so null to null
                // raises nothing.
                if (!string.Equals(number, value))
                {
                    number = value;
                    OnPropertyChanged(nameof(Number));
                }
            }
        }

        public string SceneName
        {
            get { return sceneName; }
            private set
            {
                if (!string.Equals(sceneName, value))
                {
                    sceneName = value;
                    OnPropertyChanged(nameof(SceneName));
                }
            }
        }

        public bool Skip
        {
            get { return skip; }
            private set
            {
                if (skip != value)
                {
                    skip = value;
                    OnPropertyChanged(nameof(Skip));
                }
            }
        }

        public Timecode TriggerTime
        {
            get { return triggerTime; }
            private set
            {
                // Null to null raises nothing, null to a value always raises, and otherwise
                // Timecode.Equals decides. Each raise also refreshes TriggerTimeString.
                if ((triggerTime == null && value != null) ||
                    (triggerTime != null && !triggerTime.Equals(value)))
                {
                    triggerTime = value;
                    OnPropertyChanged(nameof(TriggerTime));
                    OnPropertyChanged(nameof(TriggerTimeString));
                }
            }
        }

        public string TriggerTimeString
        {
            // Shows the dashed placeholder when no trigger time is set. Otherwise it formats with
            // the current received frame rate, read at call time, not when the time was stored.
            get { return TriggerTime != null ? TriggerTime.ToString(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate().ToEnum()) : "--:--:--:--"; }
        }

        public bool TriggerArmed
        {
            get { return triggerArmed; }
            private set
            {
                if (triggerArmed != value)
                {
                    triggerArmed = value;
                    OnPropertyChanged(nameof(TriggerArmed));
                }
            }
        }

        public bool TriggerOneShot
        {
            get { return triggerOneShot; }
            private set
            {
                if (triggerOneShot != value)
                {
                    triggerOneShot = value;
                    OnPropertyChanged(nameof(TriggerOneShot));
                }
            }
        }

        public bool TriggerFired
        {
            get { return triggerFired; }
            private set
            {
                if (triggerFired != value)
                {
                    triggerFired = value;
                    OnPropertyChanged(nameof(TriggerFired));
                }
            }
        }

        public SafeDictionaryIndexer<int, InputActionEventArgs> InputActions
        {
            get { return inputActions; }
            private set
            { inputActions = value; OnPropertyChanged(nameof(InputActions)); }
        }

        public int InputActionSelected
        {
            get { return inputActionSelected; }
            private set
            {
                if (inputActionSelected != value)
                {
                    inputActionSelected = value;
                    OnPropertyChanged(nameof(InputActionSelected));
                }
            }
        }

        public SafeDictionaryIndexer<int, OutputActionEventArgs> OutputActions
        {
            get { return outputActions; }
            private set
            { outputActions = value; OnPropertyChanged(nameof(OutputActions)); }
        }

        public int OutputActionSelected
        {
            get { return outputActionSelected; }
            private set
            {
                if (outputActionSelected != value)
                {
                    outputActionSelected = value;
                    OnPropertyChanged(nameof(OutputActionSelected));
                }
            }
        }

        public double FadeTime
        {
            get { return fadeTime; }
            private set
            {
                // Compares exactly as doubles, and also re-raises FadeTimeString because that
                // string is derived from this field.
                if (fadeTime != value)
                {
                    fadeTime = value;
                    OnPropertyChanged(nameof(FadeTime));
                    OnPropertyChanged(nameof(FadeTimeString));
                }
            }
        }

        public string FadeTimeString
        {
            // The custom format always prints at least three integer digits and exactly two
            // decimals, e.g. 2.5 gives "002.50" and 1234.567 gives "1234.57".
            get { return string.Format("{0:000.00}", fadeTime); }
        }

        /// <summary>
        /// Has a public setter and is not touched by UpdateCueListItemFromEventArgs, so progress is
        /// pushed in separately from the cue data.
        /// </summary>
        public double FadeProgress
        {
            get { return fadeProgress; }
            set
            {
                if (fadeProgress != value)
                {
                    fadeProgress = value;
                    OnPropertyChanged(nameof(FadeProgress));
                }
            }
        }

        public Timecode TransitionTime
        {
            get { return transitionTime; }
            private set
            {
                if ((transitionTime == null && value != null) ||
                    (transitionTime != null && !transitionTime.Equals(value)))
                {
                    transitionTime = value;
                    OnPropertyChanged(nameof(TransitionTime));
                    OnPropertyChanged(nameof(TransitionTimeString));
                }
            }
        }

        public string TransitionTimeString
        {
            // Also shows dashes when FrameNumber is 0, so a zero-length transition looks the same
            // as having none.
            get { return TransitionTime != null && TransitionTime.FrameNumber != 0 ? TransitionTime.ToString(SystemSettingsViewer.TheSettingsViewer.CurrentReceivedTimecodeFrameRate.GetFrameRate().ToEnum()) : "--:--:--:--"; }
        }

        public double TransitionProgress
        {
            get { return transitionProgress; }
            set
            {
                if (transitionProgress != value)
                {
                    transitionProgress = value;
                    OnPropertyChanged(nameof(TransitionProgress));
                }
            }
        }

        public int GroupId
        {
            get { return groupId; }
            private set
            {
                if (groupId != value)
                {
                    groupId = value;
                    OnPropertyChanged(nameof(GroupId));
                    // GroupIdColour is derived from GroupId, so it is re-raised with it.
                    OnPropertyChanged(nameof(GroupIdColour));
                }
            }
        }

        public LedColourType GroupIdColour
        {
            get
            {
                // GroupId is used directly as the index into EditGroupLedColours. An Off entry is
                // swapped for Yellow, so the row always shows a lit colour.
                var colour = ColourConstants.EditGroupLedColours[GroupId];
                if (colour == LedColourType.Off)
                {
                    colour = LedColourType.Yellow;
                }

                return colour;
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            private set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsCurrent
        {
            get { return isCurrent; }
            private set
            {
                if (isCurrent != value)
                {
                    isCurrent = value;
                    OnPropertyChanged(nameof(IsCurrent));
                }
            }
        }

        public bool IsEditing
        {
            get { return isEditing; }
            private set
            {
                if (isEditing != value)
                {
                    isEditing = value;
                    OnPropertyChanged(nameof(IsEditing));
                }
            }
        }

        public bool HasChanges
        {
            get { return hasChanges; }
            private set
            {
                if (hasChanges != value)
                {
                    hasChanges = value;
                    OnPropertyChanged(nameof(HasChanges));
                }
            }
        }

        public bool IsLocked
        {
            get { return isLocked; }
            private set
            {
                if (isLocked != value)
                {
                    isLocked = value;
                    OnPropertyChanged(nameof(IsLocked));
                }
            }
        }

        public bool GroupActive
        {
            get { return groupActive; }
            private set
            {
                if (groupActive != value)
                {
                    groupActive = value;
                    OnPropertyChanged(nameof(GroupActive));
                }
            }
        }

        public bool IsPreviewSelected
        {
            get { return isPreviewSelected; }
            private set
            {
                if (isPreviewSelected != value)
                {
                    isPreviewSelected = value;
                    OnPropertyChanged(nameof(IsPreviewSelected));
                }
            }
        }

        public bool IsPreviewActiveCue
        {
            get { return isPreviewActiveCue; }
            private set
            {
                if (isPreviewActiveCue != value)
                {
                    isPreviewActiveCue = value;
                    OnPropertyChanged(nameof(IsPreviewActiveCue));
                }
            }
        }

        public bool IsPreviewModeActive
        {
            get { return isPreviewModeActive; }
            private set
            {
                if (isPreviewModeActive != value)
                {
                    isPreviewModeActive = value;
                    OnPropertyChanged(nameof(IsPreviewModeActive));
                }
            }
        }

        #endregion //Properties

        /// <summary>
        /// Only the two formatted strings depend on the frame rate, so only they are re-raised.
        /// </summary>
        private void OnTimecodeFrameRateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(TriggerTimeString));
            OnPropertyChanged(nameof(TransitionTimeString));
        }

        #region Class Methods

        /// <summary>
        /// Both navArgs and cueArgs must be non-null or nothing changes. currentCueArgs is read
        /// only inside the GroupActive line, and only when the group is active and GroupEditAll is
        /// false.
        /// </summary>
        public void UpdateCueListItemFromEventArgs(CueNavigatorValueEventArgs navArgs, CueValueEventArgs cueArgs, CueValueEventArgs currentCueArgs)
        {
            if (navArgs != null && cueArgs != null)
            {
                #region Update fields

                Number = cueArgs.CueNumber;
                SceneName = cueArgs.SceneName;
                Skip = cueArgs.Skip;
                // With no trigger time, the time becomes null and the armed, one-shot and fired
                // flags all become false.
                TriggerTime = cueArgs.TriggerTime?.Timecode;
                TriggerArmed = cueArgs.TriggerTime != null && cueArgs.TriggerTime.Armed;
                TriggerOneShot = cueArgs.TriggerTime != null && cueArgs.TriggerTime.OneShot;
                TriggerFired = cueArgs.TriggerTime != null && cueArgs.TriggerTime.HasFired;
                InputActions = new SafeDictionaryIndexer<int, InputActionEventArgs>(cueArgs.InputActions);
                InputActionSelected = AutomationInputActionsListViewModel.Instance.SelectedActionIndex;
                FadeTime = cueArgs.CrossfadeTime;
                OutputActions = new SafeDictionaryIndexer<int, OutputActionEventArgs>(cueArgs.OutputActions);
                OutputActionSelected = AutomationOutputActionsListViewModel.Instance.SelectedActionIndex;
                TransitionTime = cueArgs.AutoTransitionTime;
                GroupId = cueArgs.GroupId.GroupId;
                // IsCurrent must be assigned before HasChanges, which reads it, so a row shows
                // changes only if it is the current cue.
                IsSelected = cueArgs.UniqueId == navArgs.SelectedCueId;
                IsCurrent = cueArgs.UniqueId == navArgs.CurrentCueId;
                HasChanges = navArgs.CurrentHasChanges && IsCurrent;
                // Locked locks every row and Unlocked locks none. Any other mode falls back to the
                // cue's own flag, e.g. with that mode and cueArgs.Locked true, the row is locked.
                IsLocked = navArgs.LockMode == CueLockMode.Locked || (navArgs.LockMode != CueLockMode.Unlocked && cueArgs.Locked);
                // Reads this.GroupId, which was assigned a few lines above, so the comparison uses
                // the new group. If GroupEditAll is true, every row is active while the current
                // cue's group is active.
                GroupActive = navArgs.CurrentCuesGroupActive && (navArgs.GroupEditAll || currentCueArgs.GroupId.GroupId == this.GroupId);
                IsPreviewSelected = cueArgs.UniqueId == navArgs.PreviewSelectedCueId;
                IsPreviewActiveCue = cueArgs.UniqueId == navArgs.PreviewActiveCueId;
                IsPreviewModeActive = navArgs.PreviewModeActive;


                #endregion //Update fields
            }
        }

        public void UpdateData()
        {
            // Re-raises for the same handler instances so bindings re-read their changing state,
            // such as bypass flags or edit mode.
            OnPropertyChanged(nameof(AutomationModifierReporter));
            OnPropertyChanged(nameof(CueListSectionHandler));
        }

        #region Commands

        public void OnSkipButtonClick()
        {
            // A skip click is ignored while the skip section is bypassed.
            if (!cueListSectionHandler.SkipSection.IsBypassed)
                cueInfoUpdater.SetCueSkip(uniqueId);
        }

        public void OnFireButtonClick()
        {
            // A fire click is ignored while the go section is bypassed.
            if (!cueListSectionHandler.GoSection.IsBypassed)
                cueListSelectedUpdater.FireCue(uniqueId);
        }

        public void OnEditButtonClick()
        {
            // In edit mode this toggles only the row's local editing flag. Outside edit mode the
            // button acts like a row click and selects the cue.
            if (AutomationModifierReporter.EditModeEnabled)
            {
                IsEditing = !IsEditing;
            }
            else
            {
                OnListItemClick();
            }
        }

        public void ResetEditStatus()
        {
            if (IsEditing)
            {
                IsEditing = false;
            }
        }

        /// <summary>
        /// Lock is toggled through the updater only in edit mode; otherwise the click selects the
        /// cue. The row's IsLocked changes only on the next update.
        /// </summary>
        public void OnLockButtonClick()
        {
            if (AutomationModifierReporter.EditModeEnabled)
            {
                cueInfoUpdater.SetCueLocked(uniqueId);
            }
            else
            {
                OnListItemClick();
            }
        }

        public void OnListItemClick()
        {
            cueListSelectedUpdater.SetCueSelected(uniqueId);
        }

        public void SelectInputAction(int number)
        {
            // Writes the shared singleton, so this row's InputActionSelected catches up only on
            // its next update.
            AutomationInputActionsListViewModel.Instance.SelectedActionIndex = number;
        }

        public void SelectOutputAction(int number)
        {
            // Same as input selection: the shared singleton is written, and OutputActionSelected
            // refreshes on the next update.
            AutomationOutputActionsListViewModel.Instance.SelectedActionIndex = number;
        }

        public void OnIdButtonClick()
        {
            // Sends a renumber request for this cue with string.Empty as the number argument.
            cueInfoUpdater.SetCueNewNumber(string.Empty, uniqueId);
        }

        #endregion //Commands

        #endregion //Class Methods
    }
}
