/*
 * Keeps an observable list of cue rows in step with cue navigator snapshots, and links seven
 * section-select buttons and a set of cue list sections to the bypass, selection and modifier
 * services passed to the constructor. UpdateCueListFromEventArgs reconciles CueList against each
 * snapshot, reusing rows by UniqueId, then copies the reported bypass flags into the sections.
 * Changes also flow back out. A section's bypass change is sent through the bypass updater only
 * when it differs from the reporter, and a section that becomes selected presses its matching
 * button when that button's LED is off. Button LED changes in turn set the sections' IsSelected,
 * and the input and output action sub-sections follow the selected action in the two shared action
 * list singletons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class CueListViewModel : SelectablePanelViewModel, IHandlesCueListSections
    {
        public const AssignerRegularity Regularity = AssignerRegularity.Advanced;
        /// <summary>
        /// These are the sizes of the input and output sub-section arrays. UpdateSectionBypasses
        /// reads this many entries from the reporter's BypassInputActions and BypassOutputActions,
        /// so those lists need at least 3 and 9 entries.
        /// </summary>
        private const int NumberInputActions = 3;
        private const int NumberOutputActions = 9;

        /// <summary>
        /// Backing list for CueList. In this class, rows are added, moved and trimmed only by
        /// UpdateCueListFromEventArgs, and each row's PropertyChanged is hooked while the row is in
        /// the list.
        /// </summary>
        private readonly ObservableCollection<CueListItemViewModel> cueList = new ObservableCollection<CueListItemViewModel>();

        /// <summary>
        /// Unlike the seven buttons below, this one is not passed to AddChildren or to
        /// BuildAssignerControls in Load.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel selected = new LedSwitchAssignerControlViewModel();
        /// <summary>
        /// The BoolLedState of these seven section-select buttons drives IsSelected on the matching
        /// section: controlsSelected drives sceneIdSection, sceneNotesSelected drives
        /// sceneNameSection and autoTransitionSelected drives transitionSection.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel controlsSelected = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel triggerTimeSelected = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel inputActionsSelected = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel outputActionsSelected = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel sceneNotesSelected = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel autoTransitionSelected = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel groupSelected = new LedSwitchAssignerControlViewModel();

        /// <summary>
        /// Updaters send changes out and reporters supply the current state. The bypass handlers
        /// compare a section against the reporter before they call the updater.
        /// </summary>
        private readonly IUpdatesCueListSelected selectedUpdater;
        private readonly IUpdatesCueListBypasses cueListBypassUpdater;
        private readonly IUpdatesAutomationModifiers automationModifierUpdater;
        private readonly IUpdatesCueInformation cueInfoUpdater;
        /// <summary>
        /// These fields are not readonly because each is assigned through its public property. The
        /// SelectedReporter setter also moves the SelectedCueChanged subscription to the new
        /// reporter.
        /// </summary>
        private IReportsCueListSelected selectedReporter;
        private IReportsCueListBypasses cueListBypassReporter;
        private IReportsAutomationModifiers automationModifierReporter;

        private double lastKnownCueListScrollPosition;

        public CueListViewModel(
            IUpdatesCueListSelected selectedUpdater,
            IUpdatesCueListBypasses cueListBypassUpdater,
            IUpdatesAutomationModifiers automationModifierUpdater,
            IUpdatesCueInformation cueInfoUpdater,
            IReportsCueListSelected selectedReporter,
            IReportsCueListBypasses cueListBypassReporter,
            IReportsAutomationModifiers automationModifierReporter)
        {
            this.selectedUpdater = selectedUpdater;
            this.cueListBypassUpdater = cueListBypassUpdater;
            this.automationModifierUpdater = automationModifierUpdater;
            this.cueInfoUpdater = cueInfoUpdater;
            // The reporters are assigned through the properties rather than the fields, so the
            // SelectedReporter setter attaches OnSelectedCueChanged to the initial reporter.
            SelectedReporter = selectedReporter;
            CueListBypassReporter = cueListBypassReporter;
            AutomationModifierReporter = automationModifierReporter;

            // Only the scene-view button is registered as a selectable view control, under the key
            // SceneViewSelected. The seven list buttons are added as children instead.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel> {{"SceneViewSelected", selected}};

            AddChildren(
                controlsSelected,
                triggerTimeSelected,
                inputActionsSelected,
                outputActionsSelected,
                sceneNotesSelected,
                autoTransitionSelected,
                groupSelected
            );

            // Each section is created here and wired in one of two directions. IsBypassedChanged
            // handlers push bypass changes out through cueListBypassUpdater, and IsSelectedChanged
            // handlers press the matching button.
            skipSection = new CueListSectionViewModel();
            skipSection.IsBypassedChanged += OnSkipSectionBypassedChanged;
            goSection = new CueListSectionViewModel();
            goSection.IsBypassedChanged += OnGoSectionBypassedChanged;
            triggerTimeSection = new CueListSectionViewModel();
            triggerTimeSection.IsBypassedChanged += OnTriggerTimeSectionBypassedChanged;
            triggerTimeSection.IsSelectedChanged += OnTriggerTimeSectionSelectedChanged;
            inputActionsSection = new CueListSectionViewModel();
            inputActionsSection.IsSelectedChanged += OnInputActionsSectionSelectedChanged;
            // Sub-section slot i corresponds to action index i + 1 in UpdateInputActionsSelection.
            // These sub-sections get no change handlers, so only UpdateInputActionsSelection and
            // UpdateSectionBypasses set them.
            inputActionsSubSections = new ICueListSection[NumberInputActions];
            for (int i = 0; i < NumberInputActions; i++)
            {
                inputActionsSubSections[i] = new CueListSectionViewModel();
            }
            fadeSection = new CueListSectionViewModel();
            fadeSection.IsBypassedChanged += OnFadeSectionBypassedChanged;
            sceneIdSection = new CueListSectionViewModel();
            sceneIdSection.IsSelectedChanged += OnSceneIdSectionSelectedChanged;
            sceneIdSection.IsBypassedChanged += OnSceneIdSectionBypassedChanged;
            sceneNameSection = new CueListSectionViewModel();
            sceneNameSection.IsSelectedChanged += OnSceneNameSectionSelectedChanged;
            outputActionsSection = new CueListSectionViewModel();
            outputActionsSection.IsSelectedChanged += OnOutputActionsSectionSelectedChanged;
            // The nine output sub-sections follow the same slot-to-index rule as the input ones
            // and likewise have no handlers.
            outputActionsSubSections = new ICueListSection[NumberOutputActions];
            for (int i = 0; i < NumberOutputActions; i++)
            {
                outputActionsSubSections[i] = new CueListSectionViewModel();
            }
            transitionSection = new CueListSectionViewModel();
            transitionSection.IsBypassedChanged += OnTransitionSectionBypassedChanged;
            transitionSection.IsSelectedChanged += OnTransitionSectionSelectedChanged;
            groupSection = new CueListSectionViewModel();
            groupSection.IsSelectedChanged += OnGroupSectionSelectedChanged;
            editSection = new CueListSectionViewModel();

            // Listen to changes in the input and output action list viewmodels
            AutomationInputActionsListViewModel.Instance.PropertyChanged += OnInputActionsListPropertyChanged;
            // Both action lists are singletons. Any property change on them, not just a change of
            // the selected index, re-runs the matching selection update.
            AutomationOutputActionsListViewModel.Instance.PropertyChanged += OnOutputActionsListPropertyChanged;

            // Listen to the automationListButtons
            ControlsSelected.BoolLedStateChanged += OnAutomationListButtonChanged;
            // All seven buttons share one handler. It recomputes every section's selection from
            // all the LED states, not only the state of the button that changed.
            TriggerTimeSelected.BoolLedStateChanged += OnAutomationListButtonChanged;
            InputActionsSelected.BoolLedStateChanged += OnAutomationListButtonChanged;
            OutputActionsSelected.BoolLedStateChanged += OnAutomationListButtonChanged;
            SceneNotesSelected.BoolLedStateChanged += OnAutomationListButtonChanged;
            AutoTransitionSelected.BoolLedStateChanged += OnAutomationListButtonChanged;
            GroupSelected.BoolLedStateChanged += OnAutomationListButtonChanged;

            // Listen to the list of items in the cue list
            CueList.CollectionChanged += OnCueListCollectionChanged;
            // The scroll position starts at -1. The property only stores the value and raises no
            // change notification.
            LastKnownCueListScrollPosition = -1;
        }

        public ObservableCollection<CueListItemViewModel> CueList => cueList;

        public LedSwitchAssignerControlViewModel Selected => selected;

        public LedSwitchAssignerControlViewModel ControlsSelected => controlsSelected;

        public LedSwitchAssignerControlViewModel TriggerTimeSelected => triggerTimeSelected;

        public LedSwitchAssignerControlViewModel InputActionsSelected => inputActionsSelected;

        public LedSwitchAssignerControlViewModel OutputActionsSelected => outputActionsSelected;

        public LedSwitchAssignerControlViewModel SceneNotesSelected => sceneNotesSelected;

        public LedSwitchAssignerControlViewModel AutoTransitionSelected => autoTransitionSelected;

        public LedSwitchAssignerControlViewModel GroupSelected => groupSelected;

        public IReportsCueListSelected SelectedReporter
        {
            get { return selectedReporter; }

            set
            {
                // Unsubscribing before the swap stops a replaced reporter from still raising
                // SelectedCueChanged into this view model. A null value is accepted and simply
                // leaves no subscription.
                if (selectedReporter != null)
                {
                    selectedReporter.SelectedCueChanged -= OnSelectedCueChanged;
                }

                selectedReporter = value;

                if (selectedReporter != null)
                {
                    selectedReporter.SelectedCueChanged += OnSelectedCueChanged;
                }

                OnPropertyChanged(nameof(SelectedReporter));
            }
        }

        /// <summary>
        /// SelectedCue, NextCue and PreviousCue are all derived from SelectedCueIndex, so one
        /// reporter event refreshes all four bindings.
        /// </summary>
        private void OnSelectedCueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SelectedCueIndex));
            OnPropertyChanged(nameof(SelectedCue));
            OnPropertyChanged(nameof(NextCue));
            OnPropertyChanged(nameof(PreviousCue));
        }

        /// <summary>
        /// Unlike SelectedReporter, changing this reporter attaches no events. Bypass state is read
        /// from it only when UpdateSectionBypasses, the bypass handlers or the toggles run.
        /// </summary>
        public IReportsCueListBypasses CueListBypassReporter
        {
            get { return cueListBypassReporter; }

            set
            {
                cueListBypassReporter = value;
                OnPropertyChanged(nameof(CueListBypassReporter));
            }
        }

        public IReportsAutomationModifiers AutomationModifierReporter
        {
            get { return automationModifierReporter; }

            set
            {
                automationModifierReporter = value;
                OnPropertyChanged(nameof(AutomationModifierReporter));
            }
        }

        /// <summary>
        /// Looks up the reporter's selected cue by UniqueId in CueList. The result is -1 both when
        /// nothing is selected and when the selected cue has no row yet.
        /// </summary>
        public int SelectedCueIndex
        {
            get
            {
                var valueEventArgs = SelectedReporter.SelectedCue;
                return valueEventArgs != null
                    ? FindCueIndex(valueEventArgs.UniqueId)
                    : -1;
            }
        }

        /// <summary>
        /// Returns null whenever SelectedCueIndex is -1.
        /// </summary>
        public CueListItemViewModel SelectedCue
        {
            get
            {
                var selectedCueIndex = SelectedCueIndex;
                return selectedCueIndex >= 0
                    ? CueList[selectedCueIndex]
                    : null;
            }
        }

        /// <summary>
        /// With no selection the index is -1, so a non-empty list returns its first row. For
        /// example, with Count 3 and index -1, the test -1 &lt; 2 holds and CueList[0] is returned.
        /// On the last row, or on an empty list, the result is null.
        /// </summary>
        public CueListItemViewModel NextCue
        {
            get
            {
                var selectedCueIndex = SelectedCueIndex;
                return selectedCueIndex < CueList.Count - 1 ? CueList[selectedCueIndex + 1] : null;
            }
        }

        /// <summary>
        /// Returns null on the first row, with no selection, or on an empty list, because only an
        /// index above zero picks a previous row.
        /// </summary>
        public CueListItemViewModel PreviousCue
        {
            get
            {
                var selectedCueIndex = SelectedCueIndex;
                return selectedCueIndex > 0 ? CueList[selectedCueIndex - 1] : null;
            }
        }

        /// <summary>
        /// Following Enumerable.All and Any, an empty list makes IsEditingAll and AllLocked true
        /// and IsEditingAny false.
        /// </summary>
        public bool IsEditingAll => CueList.All(item => item.IsEditing);

        public bool IsEditingAny => CueList.Any(item => item.IsEditing);

        public bool AllLocked => CueList.All(item => item.IsLocked);

        /// <summary>
        /// True only when at least one row is editing and none of the editing rows is locked;
        /// locked rows that are not editing do not count. Example: rows (editing, unlocked) and
        /// (not editing, locked) give true.
        /// </summary>
        public bool IsEditingAnyAllNotLocked
        {
            get
            {
                var cuesA = CueList.Where(item => item.IsEditing).ToList();
                return cuesA.Any() && cuesA.All(item => !item.IsLocked);
            }
        }

        public double LastKnownCueListScrollPosition
        {
            get { return lastKnownCueListScrollPosition; }
            set { lastKnownCueListScrollPosition = value; }
        }

        #region event management

        /// <summary>
        /// Attaches OnCueListItemPropertyChanged to rows as they enter and detaches it as they
        /// leave. A move in PlaceCueListItem is a RemoveAt followed by an Insert, so the row is
        /// detached and then reattached and keeps exactly one subscription.
        /// </summary>
        private void OnCueListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    if (item is CueListItemViewModel)
                    {
                        (item as CueListItemViewModel).PropertyChanged += OnCueListItemPropertyChanged;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    if (item is CueListItemViewModel)
                    {
                        (item as CueListItemViewModel).PropertyChanged -= OnCueListItemPropertyChanged;
                    }
                }
            }

            OnPropertyChanged(nameof(IsEditingAny));
        }

        /// <summary>
        /// Maps a row's IsEditing or IsLocked change onto the aggregate properties that depend on
        /// it. IsEditingAnyAllNotLocked depends on both flags, so it is raised in either branch.
        /// </summary>
        private void OnCueListItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsEditing"))
            {
                OnPropertyChanged(nameof(IsEditingAll));
                OnPropertyChanged(nameof(IsEditingAny));
                OnPropertyChanged(nameof(IsEditingAnyAllNotLocked));
            }
            else if (e.PropertyName.Equals("IsLocked"))
            {
                OnPropertyChanged(nameof(AllLocked));
                OnPropertyChanged(nameof(IsEditingAnyAllNotLocked));
            }
        }

        private void OnInputActionsListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateInputActionsSelection();
        }

        /// <summary>
        /// The section follows the button LED, and a sub-section is selected only while its section
        /// is. SelectedActionIndex is treated as 1-based here: index 2 selects sub-section 1, and
        /// index 0 selects none.
        /// </summary>
        private void UpdateInputActionsSelection()
        {
            inputActionsSection.IsSelected = inputActionsSelected.BoolLedState;

            for (int i = 0; i < inputActionsSubSections.Length; i++)
            {
                inputActionsSubSections[i].IsSelected = inputActionsSection.IsSelected &&
                                                        AutomationInputActionsListViewModel.Instance.SelectedActionIndex - 1 == i;
            }
        }

        private void OnOutputActionsListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateOutputActionsSelection();
        }

        /// <summary>
        /// Applies the same rule as for input actions, over the nine output sub-sections.
        /// </summary>
        private void UpdateOutputActionsSelection()
        {
            outputActionsSection.IsSelected = outputActionsSelected.BoolLedState;

            for (int i = 0; i < outputActionsSubSections.Length; i++)
            {
                outputActionsSubSections[i].IsSelected = outputActionsSection.IsSelected &&
                                                         AutomationOutputActionsListViewModel.Instance.SelectedActionIndex - 1 == i;
            }
        }

        /// <summary>
        /// Setting IsSelected here may fire a section's IsSelectedChanged handler. Those handlers
        /// press the button only when the section is selected while its LED is off, which cannot
        /// hold right after the LED state has been copied in, so no press loops back.
        /// </summary>
        private void OnAutomationListButtonChanged(object sender, EventArgs e)
        {
            triggerTimeSection.IsSelected = triggerTimeSelected.BoolLedState;

            UpdateInputActionsSelection();

            sceneIdSection.IsSelected = controlsSelected.BoolLedState;
            sceneNameSection.IsSelected = sceneNotesSelected.BoolLedState;
            UpdateOutputActionsSelection();

            transitionSection.IsSelected = autoTransitionSelected.BoolLedState;

            groupSection.IsSelected = groupSelected.BoolLedState;
        }

        #endregion

        /// <summary>
        /// Within the assigner scope, the seven list buttons are built under names prefixed with
        /// AutomationListButtons. Note that autoTransitionSelected is registered as
        /// TransitionSelected.
        /// </summary>
        public override void Load()
        {
            base.Load();

            using (var scope = new AssignerScope
            {
                Regularity = AssignerRegularity.Advanced,
                Regular = AssignerRegularity.Advanced.Min()
            })
            {
                scope.Extend("AutomationListButtons.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {ControlsSelected, "ControlsSelected"},
                    {TriggerTimeSelected, "TriggerTimeSelected"},
                    {InputActionsSelected, "InputActionsSelected"},
                    {OutputActionsSelected, "OutputActionsSelected"},
                    {SceneNotesSelected, "SceneNotesSelected"},
                    {AutoTransitionSelected, "TransitionSelected"},
                    {GroupSelected, "GroupSelected"}
                });
            }
        }

        /// <summary>
        /// Clamps an index into CueList: with 5 rows, 7 becomes 4 and -3 becomes 0. With an empty
        /// list, Math.Min(-1, 0) returns -1, which is not a valid index.
        /// </summary>
        public int SanitiseCueListIndex(int index)
        {
            return Math.Min(CueList.Count - 1, Math.Max(0, index));
        }

        /// <summary>
        /// Linear search that returns the first row with the given UniqueId, or -1 when none
        /// matches.
        /// </summary>
        private int FindCueIndex(int uniqueId)
        {
            int selectedIndex = -1;
            for (int i = 0; i < CueList.Count; i++)
            {
                if (CueList[i].UniqueId == uniqueId)
                {
                    selectedIndex = i;
                    break;
                }
            }

            return selectedIndex;
        }

        /// <summary>
        /// Puts the row for uniqueId at targetIndex. A currentIndex of -1 creates and inserts a new
        /// row, an equal index leaves the row in place, and any other index moves it. The method
        /// never returns null.
        /// </summary>
        private CueListItemViewModel PlaceCueListItem(int currentIndex, int targetIndex, int uniqueId)
        {
            CueListItemViewModel match;
            if (currentIndex == -1)
            {
                // The new row receives the selection and cue-info updaters, the modifier reporter
                // and this view model.
                match = new CueListItemViewModel(selectedUpdater, cueInfoUpdater, automationModifierReporter, this, uniqueId);
                CueList.Insert(targetIndex, match);
            }
            else if (currentIndex == targetIndex)
            {
                match = CueList[currentIndex];
            }
            else // reordering required
            {
                match = CueList[currentIndex];
                CueList.RemoveAt(currentIndex);
                CueList.Insert(targetIndex, match);
            }

            return match;
        }

        /// <summary>
        /// Raises AutomationModifierReporter so that bindings through it re-read, then copies every
        /// reported bypass flag into its section. Each section then matches the reporter, so any
        /// bypass-changed handler that fires finds no difference and sends nothing back.
        /// </summary>
        private void UpdateSectionBypasses()
        {
            OnPropertyChanged(nameof(AutomationModifierReporter));

            goSection.IsBypassed = CueListBypassReporter.BypassGo;
            skipSection.IsBypassed = CueListBypassReporter.BypassSkip;
            triggerTimeSection.IsBypassed = CueListBypassReporter.BypassTriggerTimes;
            inputActionsSection.IsBypassed = CueListBypassReporter.BypassAnyInputAction;

            // Reads one reporter entry per sub-section, so BypassInputActions must hold at least
            // three entries and BypassOutputActions at least nine.
            for (int i = 0; i < inputActionsSubSections.Count(); i++)
            {
                inputActionsSubSections[i].IsBypassed = CueListBypassReporter.BypassInputActions[i];
            }

            fadeSection.IsBypassed = CueListBypassReporter.BypassCrossfade;
            sceneIdSection.IsBypassed = CueListBypassReporter.BypassSceneIdEdit;
            outputActionsSection.IsBypassed = CueListBypassReporter.BypassAnyOutputAction;

            for (int i = 0; i < outputActionsSubSections.Count(); i++)
            {
                outputActionsSubSections[i].IsBypassed = CueListBypassReporter.BypassOutputActions[i];
            }

            transitionSection.IsBypassed = CueListBypassReporter.BypassTransition;
            groupSection.IsBypassed = CueListBypassReporter.BypassGroupEdit;
        }

        /// <summary>
        /// Reconciles CueList with a navigator snapshot in three steps: push the selected cue's
        /// editable and locked state, place each snapshot cue at its snapshot position, then trim
        /// the tail. Example: rows [A,B,C] and snapshot [C,A]. At i=0, C moves from 2 to 0, giving
        /// [C,A,B]; at i=1, A is already in place; the trim then removes B. A null snapshot changes
        /// nothing.
        /// </summary>
        public void UpdateCueListFromEventArgs(CueNavigatorValueEventArgs navArgs)
        {
            var args = navArgs;

            if (args == null)
            {
                return;
            }

            // thisCue is the snapshot's current cue and selectedCue is its selected cue. Either is
            // null when its id is not in the list.
            List<CueValueEventArgs> cues = args.CueList;
            CueValueEventArgs thisCue = cues.FirstOrDefault(cue => cue.UniqueId == args.CurrentCueId);
            CueValueEventArgs selectedCue = cues.FirstOrDefault(cue => cue.UniqueId == args.SelectedCueId);

            // In Unlocked mode, the selected cue's own Locked flag decides. Otherwise the lock
            // mode alone decides: EditAll makes the cue editable and unlocked, LockAll makes it
            // locked and not editable, and any other mode makes it neither editable nor locked.
            if (selectedCue != null)
            {
                if (args.LockMode == CueLockMode.Unlocked)
                {
                    automationModifierUpdater.SetSelectedCueCanBeEditied(!selectedCue.Locked);
                    selectedUpdater.SetSelectedCueIsLocked(selectedCue.Locked);
                }
                else
                {
                    automationModifierUpdater.SetSelectedCueCanBeEditied(args.LockMode == CueLockMode.EditAll);
                    selectedUpdater.SetSelectedCueIsLocked(args.LockMode == CueLockMode.LockAll);
                }
            }

            // Rows before i already hold snapshot cues 0 to i-1. With unique ids, a matching row
            // is therefore found at i or later and is moved forward into place.
            for (int i = 0; i < cues.Count; ++i)
            {
                var cue = cues[i];
                int listPosition = FindCueIndex(cue.UniqueId);
                CueListItemViewModel mostRecentItem = PlaceCueListItem(listPosition, i, cue.UniqueId);
                if (mostRecentItem != null)
                {
                    // Each row receives the whole snapshot and the current cue as well as its own
                    // entry. UpdateData runs after those values are applied.
                    mostRecentItem.UpdateCueListItemFromEventArgs(args, cue, thisCue);
                    mostRecentItem.UpdateData();
                }
            }

            // removal of anything at end of list
            while (CueList.Count > cues.Count)
            {
                // Every cue in the snapshot has been moved to the front, so rows left past the
                // snapshot length are cues that no longer appear in it.
                CueList.RemoveAt(cues.Count);
            }

            // Bypass flags are applied only after the rows are in place.
            UpdateSectionBypasses();
        }

        /// <summary>
        /// Only the row whose UniqueId equals cueId gets the progress values; every other row is
        /// reset to 0. An unknown cueId therefore clears progress on all rows.
        /// </summary>
        public void UpdateCueListProgressValues(int cueId, double crossfadeProgress, double transitionProgress)
        {
            foreach (CueListItemViewModel item in CueList)
            {
                item.FadeProgress = cueId == item.UniqueId ? crossfadeProgress : 0;
                item.TransitionProgress = cueId == item.UniqueId ? transitionProgress : 0;
            }
        }

        /// <summary>
        /// The new value reaches the bypass updater through OnSkipSectionBypassedChanged when the
        /// section raises IsBypassedChanged and the value differs from the reporter.
        /// </summary>
        public void ToggleBypassSkip()
        {
            skipSection.IsBypassed = !skipSection.IsBypassed;
        }

        public void ToggleBypassGo()
        {
            goSection.IsBypassed = !goSection.IsBypassed;
        }

        /// <summary>
        /// Also selects the section, which presses the trigger-time button through
        /// OnTriggerTimeSectionSelectedChanged if its LED is off.
        /// </summary>
        public void ToggleBypassTriggerTimes()
        {
            triggerTimeSection.IsBypassed = !triggerTimeSection.IsBypassed;
            triggerTimeSection.IsSelected = true;
        }

        public void ToggleBypassCrossfade()
        {
            fadeSection.IsBypassed = !fadeSection.IsBypassed;
        }

        public void ToggleBypassSceneId()
        {
            sceneIdSection.IsBypassed = !sceneIdSection.IsBypassed;
        }

        /// <summary>
        /// Steps the reported input action bypasses three ways. If none is bypassed, only the
        /// selected action is bypassed; if some are, all are bypassed; if all are, all are cleared.
        /// Example: flags (false,true,false) count as some-but-not-all, so all become bypassed. An
        /// empty list counts as none. Changes go through the updater, not through the sections.
        /// </summary>
        public void ToggleBypassInputActions()
        {
            bool allTrue = true;
            bool anyTrue = false;
            foreach (bool bypassBool in CueListBypassReporter.BypassInputActions)
            {
                allTrue &= bypassBool;
                anyTrue |= bypassBool;
            }

            if (!anyTrue)
            {
                // None true, set one true
                cueListBypassUpdater.SetInputActionBypass(true, AutomationInputActionsListViewModel.Instance.SelectedActionIndex);
            }
            else if (!allTrue)
            {
                // Some but not all true, set all true 
                cueListBypassUpdater.SetInputActionsBypass(true);
            }
            else
            {
                // All true, set all false 
                cueListBypassUpdater.SetInputActionsBypass(false);
            }

            // Selecting the section afterwards presses the input actions button if its LED is off.
            inputActionsSection.IsSelected = true;
        }

        /// <summary>
        /// Applies the same three-way step as ToggleBypassInputActions, over the output action
        /// bypasses, and then selects the output actions section.
        /// </summary>
        public void ToggleBypassOutputActions()
        {
            bool allTrue = true;
            bool anyTrue = false;
            foreach (bool bypassBool in CueListBypassReporter.BypassOutputActions)
            {
                allTrue &= bypassBool;
                anyTrue |= bypassBool;
            }

            if (!anyTrue)
            {
                // None true, set one true
                cueListBypassUpdater.SetOutputActionBypass(
                    true, AutomationOutputActionsListViewModel.Instance.SelectedActionIndex);
            }
            else if (!allTrue)
            {
                // Some but not all true, set all true 
                cueListBypassUpdater.SetOutputActionsBypass(true);
            }
            else
            {
                // All true, set all false 
                cueListBypassUpdater.SetOutputActionsBypass(false);
            }

            outputActionsSection.IsSelected = true;
        }

        /// <summary>
        /// Also selects the section, which presses the auto-transition button if its LED is off.
        /// </summary>
        public void ToggleBypassTransition()
        {
            transitionSection.IsBypassed = !transitionSection.IsBypassed;
            transitionSection.IsSelected = true;
        }

        /// <summary>
        /// Steps (GroupEditAll, BypassGroupEdit) through a cycle. (off,off) turns edit-all on;
        /// (on,off) turns edit-all off and the bypass on; (off,on) turns the bypass off; (on,on)
        /// turns both off. Both conditions are computed before either updater call.
        /// </summary>
        public void ToggleBypassGroup()
        {
            bool editAllOrNotBypassedEdit = AutomationModifierReporter.GroupEditAll || !CueListBypassReporter.BypassGroupEdit;
            bool bypassEditOrEditAll = CueListBypassReporter.BypassGroupEdit || AutomationModifierReporter.GroupEditAll;

            if (editAllOrNotBypassedEdit)
            {
                automationModifierUpdater.SetGroupEditAll(!AutomationModifierReporter.GroupEditAll);
            }

            if (bypassEditOrEditAll)
            {
                cueListBypassUpdater.SetGroupEditBypass(!CueListBypassReporter.BypassGroupEdit);
            }

            groupSection.IsSelected = true;
        }

        /// <summary>
        /// Does nothing unless edit mode is enabled. Calls OnEditButtonClick on the rows whose
        /// IsEditing equals IsEditingAll: every row when all are editing, otherwise only the rows
        /// not editing. An empty list has nothing to click.
        /// </summary>
        public void ToggleEditAll()
        {
            if (automationModifierReporter.EditModeEnabled)
            {
                bool target = IsEditingAll;
                foreach (CueListItemViewModel item in CueList)
                {
                    if (item.IsEditing == target)
                    {
                        item.OnEditButtonClick();
                    }
                }
            }
        }

        /// <summary>
        /// Resets the edit status of every row, whether or not edit mode is enabled.
        /// </summary>
        public void ResetEditCell()
        {
            foreach (CueListItemViewModel item in CueList)
            {
                item.ResetEditStatus();
            }
        }

        /// <summary>
        /// Cycles LockAll to EditAll to Unlocked and back to LockAll; any other mode goes to
        /// LockAll. The new mode is sent through the updater only when edit mode is enabled.
        /// </summary>
        public void ToggleLockMode()
        {
            if (automationModifierReporter.EditModeEnabled)
            {
                CueLockMode target = AutomationModifierReporter.LockMode == CueLockMode.LockAll
                    ? CueLockMode.EditAll
                    : AutomationModifierReporter.LockMode == CueLockMode.EditAll
                        ? CueLockMode.Unlocked
                        : CueLockMode.LockAll;
                automationModifierUpdater.SetLockMode(target);
            }
        }

        #region TOGGLE HARDWARE HANDLERS

        /// <summary>
        /// Presses the button only when the section is selected and its LED is off. Deselecting a
        /// section never presses, and a matching LED stops the press from echoing back through
        /// OnAutomationListButtonChanged.
        /// </summary>
        private void OnOutputActionsSectionSelectedChanged(object sender, EventArgs e)
        {
            if (outputActionsSection.IsSelected && (outputActionsSection.IsSelected != outputActionsSelected.BoolLedState))
            {
                outputActionsSelected.SendPress();
            }
        }

        private void OnInputActionsSectionSelectedChanged(object sender, EventArgs e)
        {
            if (inputActionsSection.IsSelected && (inputActionsSection.IsSelected != inputActionsSelected.BoolLedState))
            {
                inputActionsSelected.SendPress();
            }
        }

        private void OnGroupSectionSelectedChanged(object sender, EventArgs e)
        {
            if (groupSection.IsSelected && groupSection.IsSelected != groupSelected.BoolLedState)
            {
                groupSelected.SendPress();
            }
        }

        private void OnTransitionSectionSelectedChanged(object sender, EventArgs e)
        {
            if (transitionSection.IsSelected && transitionSection.IsSelected != autoTransitionSelected.BoolLedState)
            {
                autoTransitionSelected.SendPress();
            }
        }

        private void OnSceneNameSectionSelectedChanged(object sender, EventArgs e)
        {
            if (sceneNameSection.IsSelected && sceneNameSection.IsSelected != sceneNotesSelected.BoolLedState)
            {
                sceneNotesSelected.SendPress();
            }
        }

        /// <summary>
        /// sceneIdSection is paired with controlsSelected, the same pairing that
        /// OnAutomationListButtonChanged uses in the other direction.
        /// </summary>
        private void OnSceneIdSectionSelectedChanged(object sender, EventArgs e)
        {
            if (sceneIdSection.IsSelected && sceneIdSection.IsSelected != controlsSelected.BoolLedState)
            {
                controlsSelected.SendPress();
            }
        }

        private void OnTriggerTimeSectionSelectedChanged(object sender, EventArgs e)
        {
            if (triggerTimeSection.IsSelected && triggerTimeSection.IsSelected != triggerTimeSelected.BoolLedState)
            {
                triggerTimeSelected.SendPress();
            }
        }

        /// <summary>
        /// Pushes the section's bypass only when it differs from the reporter, so values written by
        /// UpdateSectionBypasses are not sent back to the updater.
        /// </summary>
        private void OnTransitionSectionBypassedChanged(object sender, EventArgs e)
        {
            if (transitionSection.IsBypassed != cueListBypassReporter.BypassTransition)
            {
                cueListBypassUpdater.SetTransitionBypass(transitionSection.IsBypassed);
            }
        }

        private void OnFadeSectionBypassedChanged(object sender, EventArgs e)
        {
            if (fadeSection.IsBypassed != cueListBypassReporter.BypassCrossfade)
            {
                cueListBypassUpdater.SetCrossfadeBypass(fadeSection.IsBypassed);
            }
        }

        private void OnTriggerTimeSectionBypassedChanged(object sender, EventArgs e)
        {
            if (triggerTimeSection.IsBypassed != cueListBypassReporter.BypassTriggerTimes)
            {
                cueListBypassUpdater.SetTriggerTimesBypass(triggerTimeSection.IsBypassed);
            }
        }

        private void OnSkipSectionBypassedChanged(object sender, EventArgs e)
        {
            if (skipSection.IsBypassed != cueListBypassReporter.BypassSkip)
            {
                cueListBypassUpdater.SetSkipBypass(skipSection.IsBypassed);
            }
        }

        private void OnGoSectionBypassedChanged(object sender, EventArgs e)
        {
            if (goSection.IsBypassed != cueListBypassReporter.BypassGo)
            {
                cueListBypassUpdater.SetGoBypass(goSection.IsBypassed);
            }
        }

        /// <summary>
        /// Applies the same compare-then-send rule for the scene id bypass, using BypassSceneIdEdit
        /// as the reported value.
        /// </summary>
        private void OnSceneIdSectionBypassedChanged(object sender, EventArgs e)
        {
            if (sceneIdSection.IsBypassed != cueListBypassReporter.BypassSceneIdEdit)
            {
                cueListBypassUpdater.SetSceneIdBypass(sceneIdSection.IsBypassed);
            }
        }

        #endregion TOGGLE HARDWARE HANDLERS

        #region Hardware event management

        #region forward declarations

        /// <summary>
        /// These fields are assigned once in the constructor. The getters below expose the same
        /// instances, and for the sub-section arrays that includes their elements.
        /// </summary>
        private readonly ICueListSection skipSection;
        private readonly ICueListSection goSection;
        private readonly ICueListSection triggerTimeSection;
        private readonly ICueListSection inputActionsSection;
        private readonly ICueListSection[] inputActionsSubSections;
        private readonly ICueListSection fadeSection;
        private readonly ICueListSection sceneIdSection;
        private readonly ICueListSection sceneNameSection;
        private readonly ICueListSection outputActionsSection;
        private readonly ICueListSection[] outputActionsSubSections;
        private readonly ICueListSection transitionSection;
        private readonly ICueListSection groupSection;
        private readonly ICueListSection editSection;

        public ICueListSection SkipSection => skipSection;

        public ICueListSection GoSection => goSection;

        public ICueListSection TriggerTimeSection => triggerTimeSection;

        public ICueListSection InputActionsSection => inputActionsSection;

        public ICueListSection[] InputActionsSubSections => inputActionsSubSections;

        public ICueListSection FadeSection => fadeSection;

        public ICueListSection SceneIdSection => sceneIdSection;

        public ICueListSection SceneNameSection => sceneNameSection;

        public ICueListSection OutputActionsSection => outputActionsSection;

        public ICueListSection[] OutputActionsSubSections => outputActionsSubSections;

        public ICueListSection TransitionSection => transitionSection;

        public ICueListSection GroupSection => groupSection;

        public ICueListSection EditSection => editSection;

        #endregion forward declarations

        #endregion Hardware event management
    }
}
