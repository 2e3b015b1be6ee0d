/*
 * Connects a cue navigator display to the assigner event system. Cue list snapshots arrive through
 * HandleDisplay, progress updates arrive through a second assigner control, and edit requests from
 * the interface methods go out as value events. Most interface methods first store their arguments
 * in private fields, often after comparing them with the latest CueListParams so unchanged values
 * are not resent. They then execute a SimpleCommand whose handler reads those fields and sends one
 * event through EventAssignerControl. The fields are the hand-off between the two halves and must
 * be written before the command runs. Progress events update three bindable progress properties
 * through UpdateUI.
 */
using System.Collections.Generic;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.ViewModel.CueAutomation
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Serves both as a display target, through the HandleDisplay override, and as an editor. The
    /// public interface methods are the main entry points. The ICommand properties are public too,
    /// so a view can bind to them directly; a bound command sends whatever the private fields last
    /// held.
    /// </summary>
    public class CueNavigatorDisplayViewModel : AssignerControlViewModel,
                 IUpdatesCueInformation,
                 IUpdatesCueTriggerTime,
                 IUpdatesCueAutoTransition,
                 global::ViewModel.ICueListEditActions,
                 IUpdatesCueListBypasses,
                 IUpdatesAutomationModifiers,
                 IUpdatesCueInputOutputAction
    {
        /// <summary>
        /// Latest cue list snapshot from HandleDisplay. It is null until the first such event, and
        /// most entry points return early while it is null. Its SelectedCueId is the target for
        /// name, notes, action, transition time and group edits.
        /// </summary>
        CueNavigatorValueEventArgs cueListParams;
        /// <summary>
        /// Crossfade and transition progress of the cue held in currentProgressCueId; only
        /// OnProgressDisplayChanged writes them, through the properties.
        /// </summary>
        double currentCueCrossfadeProgress;
        double currentCueTransitionProgress;
        int currentProgressCueId;
        /// <summary>
        /// Shared by SetCueSelected, SetCueNewNumber, OnCopyCue and OnMoveCue. Copy and move use
        /// the id from whichever of the first two methods wrote it last.
        /// </summary>
        int targetCueId;
        string newCueName;
        string newCueNotes;
        string newCueNumber;
        int fireCueId;
        bool goBypass;
        int skipCueId;
        bool cueSkip;
        bool allSkip;
        bool skipBypass;
        int deleteCueId;
        int lockCueId;
        bool cueLocked;
        /// <summary>
        /// Column index for the next input action command or column bypass; the trigger time
        /// methods force it to 0.
        /// </summary>
        int selectedInputActionIndex;
        int selectedOutputActionIndex;
        CueGroupId cueGroupId;
        bool inputActionBypass;
        bool outputActionBypass;
        bool transitionBypass;
        bool crossfadeBypass;
        bool groupEditBypass;
        bool groupEditAll;
        bool sceneIdBypass;
        InputActionCmdData inputActionCmdData;
        OutputActionCmdData outputActionCmdData;
        Timecode autoTransitionTime;
        /// <summary>
        /// Cue ids for copy and move; it is reset to null at the start of each of those calls.
        /// </summary>
        List<int> cueEditList;
        CueLockMode cueLockMode;
        ICommand changeCueNameCommand;
        ICommand selectCueCommand;
        ICommand fireCueCommand;
        ICommand setGoBypassCommand;
        ICommand setCueSkipCommand;
        ICommand setAllSkipCommand;
        ICommand setSkipBypassCommand;
        ICommand setTransitionBypassCommand;
        ICommand setCrossfadeBypassCommand;
        ICommand setGroupEditBypassCommand;
        ICommand setGroupEditAllCommand;
        ICommand copyCueCommand;
        ICommand moveCueCommand;
        ICommand deleteCueCommand;
        ICommand changeNotesCommand;
        ICommand changeInputActionCommand;
        ICommand changeOutputActionCommand;
        ICommand setSkipAllInputActionCommand;
        ICommand setSkipAllOutputActionCommand;
        ICommand setAutoTransitionTimeCommand;
        ICommand setGroupValueCommand;
        ICommand changeCueNumberCommand;
        ICommand setSceneIdBypassCommand;
        ICommand setCueLockedCommand;
        ICommand setLockModeCommand;
        /// <summary>
        /// Second assigner control, created in HandleAssignerControlBuilt, whose display changes
        /// feed only OnProgressDisplayChanged.
        /// </summary>
        AutoEventAssignerControl progressEventAssignerControl;
        bool selectedCueCanBeEdited;

        #region Construction
        /// <summary>
        /// Wires every command to its handler. No CanExecute delegate is set here, so each command
        /// only needs its private fields filled before Execute.
        /// </summary>
        public CueNavigatorDisplayViewModel()
        {
            ChangeCueNameCommand = new SimpleCommand { ExecuteDelegate = OnChangeCueName };
            ChangeNotesCommand = new SimpleCommand { ExecuteDelegate = OnChangeNotes };
            ChangeCueNumberCommand = new SimpleCommand { ExecuteDelegate = OnChangeCueNumber };

            ChangeInputActionCommand = new SimpleCommand { ExecuteDelegate = OnChangeInputAction };
            ChangeOutputActionCommand = new SimpleCommand { ExecuteDelegate = OnChangeOutputAction };

            SetSkipAllInputActionCommand = new SimpleCommand { ExecuteDelegate = OnSetSkipAllInputAction };
            SetSkipAllOutputActionCommand = new SimpleCommand { ExecuteDelegate = OnSetSkipAllOutputAction };

            SelectCueCommand = new SimpleCommand { ExecuteDelegate = OnSelectCue };
            FireCueCommand = new SimpleCommand { ExecuteDelegate = OnFireCue };

            SetGoBypassCommand = new SimpleCommand { ExecuteDelegate = OnSetGoBypass };
            SetCueSkipCommand = new SimpleCommand { ExecuteDelegate = OnSetCueSkip };
            SetSkipBypassCommand = new SimpleCommand { ExecuteDelegate = OnSetSkipBypass };
            SetAllSkipCommand = new SimpleCommand { ExecuteDelegate = OnSetAllSkip };
            SetTransitionBypassCommand = new SimpleCommand { ExecuteDelegate = OnSetTransitionBypass };
            SetCrossfadeBypassCommand = new SimpleCommand { ExecuteDelegate = OnSetCrossfadeBypass };
            SetGroupEditBypassCommand = new SimpleCommand { ExecuteDelegate = OnSetGroupEditBypass };
            SetGroupEditAllCommand = new SimpleCommand { ExecuteDelegate = OnSetGroupEditAll };

            CopyCueCommand = new SimpleCommand { ExecuteDelegate = OnCopyCue };
            MoveCueCommand = new SimpleCommand { ExecuteDelegate = OnMoveCue };
            DeleteCueCommand = new SimpleCommand { ExecuteDelegate = OnDeleteCue };

            SetAutoTransitionTimeCommand = new SimpleCommand { ExecuteDelegate = OnSetAutoTransitionTime };

            SetGroupValueCommand = new SimpleCommand { ExecuteDelegate = OnSetGroupValue };
            SetSceneIdBypassCommand = new SimpleCommand { ExecuteDelegate = OnSetSceneIdBypass };
            SetCueLockedCommand = new SimpleCommand { ExecuteDelegate = OnSetCueLocked };
            SetLockModeCommand = new SimpleCommand { ExecuteDelegate = OnSetLockMode };

        }
        #endregion Construction
        #region Command Properties
        /// <summary>
        /// Command properties have protected setters, so a derived view model can swap a handler.
        /// The constructor fills them all before any interface method can call Execute.
        /// </summary>
        public ICommand ChangeCueNameCommand
        {
            get { return changeCueNameCommand; }
            protected set { changeCueNameCommand = value; }
        }

        public ICommand SelectCueCommand
        {
            get { return selectCueCommand; }
            protected set { selectCueCommand = value; }
        }

        public ICommand FireCueCommand
        {
            get { return fireCueCommand; }
            protected set { fireCueCommand = value; }
        }

        public ICommand SetGoBypassCommand
        {
            get { return setGoBypassCommand; }
            protected set { setGoBypassCommand = value; }
        }

        public ICommand SetCueSkipCommand
        {
            get { return setCueSkipCommand; }
            protected set { setCueSkipCommand = value; }
        }

        public ICommand SetAllSkipCommand
        {
            get { return setAllSkipCommand; }
            protected set { setAllSkipCommand = value; }
        }

        public ICommand SetSkipBypassCommand
        {
            get { return setSkipBypassCommand; }
            protected set { setSkipBypassCommand = value; }
        }

        public ICommand SetTransitionBypassCommand
        {
            get { return setTransitionBypassCommand; }
            protected set { setTransitionBypassCommand = value; }
        }

        public ICommand SetCrossfadeBypassCommand
        {
            get { return setCrossfadeBypassCommand; }
            protected set { setCrossfadeBypassCommand = value; }
        }

        public ICommand SetGroupEditBypassCommand
        {
            get { return setGroupEditBypassCommand; }
            protected set { setGroupEditBypassCommand = value; }
        }

        public ICommand SetGroupEditAllCommand
        {
            get { return setGroupEditAllCommand; }
            protected set { setGroupEditAllCommand = value; }
        }

        public ICommand CopyCueCommand
        {
            get { return copyCueCommand; }
            protected set { copyCueCommand = value; }
        }

        public ICommand MoveCueCommand
        {
            get { return moveCueCommand; }
            protected set { moveCueCommand = value; }
        }

        public ICommand DeleteCueCommand
        {
            get { return deleteCueCommand; }
            protected set { deleteCueCommand = value; }
        }

        public ICommand ChangeNotesCommand
        {
            get { return changeNotesCommand; }
            protected set { changeNotesCommand = value; }
        }

        public ICommand ChangeInputActionCommand
        {
            get { return changeInputActionCommand; }
            protected set { changeInputActionCommand = value; }
        }

        public ICommand ChangeOutputActionCommand
        {
            get { return changeOutputActionCommand; }
            protected set { changeOutputActionCommand = value; }
        }

        public ICommand SetSkipAllInputActionCommand
        {
            get { return setSkipAllInputActionCommand; }
            protected set { setSkipAllInputActionCommand = value; }
        }

        public ICommand SetSkipAllOutputActionCommand
        {
            get { return setSkipAllOutputActionCommand; }
            protected set { setSkipAllOutputActionCommand = value; }
        }

        public ICommand SetAutoTransitionTimeCommand
        {
            get { return setAutoTransitionTimeCommand; }
            protected set { setAutoTransitionTimeCommand = value; }
        }

        public ICommand SetGroupValueCommand
        {
            get { return setGroupValueCommand; }
            protected set { setGroupValueCommand = value; }
        }

        public ICommand ChangeCueNumberCommand
        {
            get { return changeCueNumberCommand; }
            protected set { changeCueNumberCommand = value; }
        }

        public ICommand SetSceneIdBypassCommand
        {
            get { return setSceneIdBypassCommand; }
            protected set { setSceneIdBypassCommand = value; }
        }

        public ICommand SetCueLockedCommand
        {
            get { return setCueLockedCommand; }
            protected set { setCueLockedCommand = value; }
        }

        public ICommand SetLockModeCommand
        {
            get { return setLockModeCommand; }
            protected set { setLockModeCommand = value; }
        }
        #endregion Command Properties
        #region Aggregation
        /// <summary>
        /// Has a private setter, so only HandleAssignerControlBuilt replaces it; derived classes
        /// can read it.
        /// </summary>
        protected AutoEventAssignerControl ProgressEventAssignerControl
        {
            get { return progressEventAssignerControl; }
            private set { progressEventAssignerControl = value; }
        }
        #endregion Aggregation
        #region AssignerControlViewModel Overrides
        /// <summary>
        /// Runs after the main assigner control is built. It reuses that control's ControlId
        /// values, so the progress control gets the same regularity, regular and index.
        /// </summary>
        protected override void HandleAssignerControlBuilt()
        {
            base.HandleAssignerControlBuilt();
            var cri = ControlId;

            ProgressEventAssignerControl = new AutoEventAssignerControl("Cue Navigator Progress", cri.Regularity, cri.Regular, cri.Index);
            ProgressEventAssignerControl.DisplayChanged += OnProgressDisplayChanged;
            // Binds the progress control by name to the master-located virtual regular second
            // assigner at 0, 0, independent of this view model's own ControlId.
            Assigner.TheAssigner.AssignByName(ProgressEventAssignerControl,
                                              "Cue Navigator Progress",
                                              AssignerRegularity.VirtualRegularSecondAssigner, 0, 0, AssignerFunctionLocation.Master);
        }
        #endregion AssignerControlViewModel Overrides
        #region Properties
        public CueNavigatorValueEventArgs CueListParams
        {
            get { return cueListParams; }
            set
            {
                // Uses static object.Equals. For a fresh snapshot instance, whether
                // PropertyChanged fires depends on how CueNavigatorValueEventArgs defines
                // equality.
                if (Equals(value, cueListParams)) return;
                cueListParams = value;
                OnPropertyChanged("CueListParams");
            }
        }

        public double CurrentCueCrossfadeProgress
        {
            get { return currentCueCrossfadeProgress; }
            set
            {
                // Exact double comparison. Setting 0.5 twice raises one notification, and any
                // different value, however close, raises another.
                if (value == currentCueCrossfadeProgress) return;
                currentCueCrossfadeProgress = value;
                OnPropertyChanged("CurrentCueCrossfadeProgress");
            }
        }

        public double CurrentCueTransitionProgress
        {
            get { return currentCueTransitionProgress; }
            set
            {
                if (value == currentCueTransitionProgress) return;
                currentCueTransitionProgress = value;
                OnPropertyChanged("CurrentCueTransitionProgress");
            }
        }

        public int CurrentProgressCueId
        {
            get { return currentProgressCueId; }
            set
            {
                if (value == currentProgressCueId) return;
                currentProgressCueId = value;
                OnPropertyChanged("CurrentProgressCueId");
            }
        }
        #endregion Properties
        #region Methods
        #region IUpdatesCueInformation Implementation
        /// <summary>
        /// Stores the name, then finds the selected cue in CueList and sends only if the name
        /// differs. If the selected id is not in the list, nothing is sent. Example: with the
        /// selected cue named "Intro", the input "Intro" sends nothing, but "intro" sends because
        /// string.Compare is case-sensitive.
        /// </summary>
        public void SetCueNewName(string name)
        {
            if (CueListParams == null)
            {
                return;
            }

            newCueName = name;

            foreach (var cl in CueListParams.CueList)
            {
                if (cl.UniqueId == CueListParams.SelectedCueId)
                {
                    // string.Compare treats two nulls as equal, so a null name sent to a cue whose
                    // SceneName is null sends nothing.
                    if (string.Compare(newCueName, cl.SceneName) != 0)
                    {
                        ChangeCueNameCommand.Execute(null);
                    }
                    // Stops at the first matching id, so at most one command runs per call.
                    return;
                }
            }
        }

        /// <summary>
        /// Same compare-then-send path as SetCueNewName, checked against the selected cue's Notes.
        /// </summary>
        public void SetCueNewNotes(string notes)
        {
            if (CueListParams == null)
            {
                return;
            }

            newCueNotes = notes;

            foreach (var cl in CueListParams.CueList)
            {
                if (cl.UniqueId == CueListParams.SelectedCueId)
                {
                    if (string.Compare(newCueNotes, cl.Notes) != 0)
                    {
                        ChangeNotesCommand.Execute(null);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Delegates to the two-argument overload with the current selection, so the same
        /// compare-then-send path applies.
        /// </summary>
        public void SetCueNewNumber(string number)
        {
            if (CueListParams == null)
            {
                return;
            }

            SetCueNewNumber(number, CueListParams.SelectedCueId);
        }

        /// <summary>
        /// The target cue is passed in and stored in targetCueId, which OnChangeCueNumber sends
        /// instead of SelectedCueId. This lets a cue that is not selected be renumbered.
        /// </summary>
        public void SetCueNewNumber(string number, int uniqueId)
        {
            if (CueListParams == null)
            {
                return;
            }

            newCueNumber = number;
            // Written even when no cue matches or the number is unchanged, so a later copy or move
            // also uses this id.
            targetCueId = uniqueId;

            foreach (var cl in CueListParams.CueList)
            {
                if (cl.UniqueId == uniqueId)
                {
                    if (string.Compare(newCueNumber, cl.CueNumber) != 0)
                    {
                        ChangeCueNumberCommand.Execute(null);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Toggles rather than sets: the state sent is the inverse of the cue's Locked flag in the
        /// latest snapshot. An id not in the list sends nothing.
        /// </summary>
        public void SetCueLocked(int cueId)
        {
            if (CueListParams == null)
            {
                return;
            }

            lockCueId = cueId;

            foreach (var cl in CueListParams.CueList)
            {
                if (cl.UniqueId == lockCueId)
                {
                    // Two calls before a new snapshot arrives both invert the same flag, so both
                    // send the same state.
                    cueLocked = !cl.Locked;
                    SetCueLockedCommand.Execute(null);
                    return;
                }
            }
        }
        #endregion IUpdatesCueInformation Implementation

        #region IUpdatesCueTriggerTime Implementation
        /// <summary>
        /// The trigger time is handled as input action index 0 of the selected cue. All three
        /// trigger methods therefore force selectedInputActionIndex to 0 and reuse the input action
        /// command with different command data.
        /// </summary>
        public void SetTriggerTime(TimecodeInputActionEventArgs triggerTime)
        {
            inputActionCmdData = new InputActionCmdDataSet(triggerTime);
            selectedInputActionIndex = 0;
            ChangeInputActionCommand.Execute(null);
        }

        public void SetTriggerTimeEnable(bool enableTrigger)
        {
            inputActionCmdData = new InputActionCmdDataSetEnabled(enableTrigger);
            selectedInputActionIndex = 0;
            ChangeInputActionCommand.Execute(null);
        }

        public void SetTriggerTimeOneShot(bool oneShot)
        {
            inputActionCmdData = new InputActionCmdDataSetOneShot(oneShot);
            selectedInputActionIndex = 0;
            ChangeInputActionCommand.Execute(null);
        }
        #endregion IUpdatesCueTriggerTime Implementation
        #region IUpdatesCueInputOutpuAction implementation
        /// <summary>
        /// General input action variants; idOfAction is used as the index unchanged.
        /// </summary>
        public void SetInputActionEnable(bool enableTrigger, int idOfAction)
        {
            inputActionCmdData = new InputActionCmdDataSetEnabled(enableTrigger);
            selectedInputActionIndex = idOfAction;
            ChangeInputActionCommand.Execute(null);
        }

        public void SetInputActionOneShot(bool oneShot, int idOfAction)
        {
            inputActionCmdData = new InputActionCmdDataSetOneShot(oneShot);
            selectedInputActionIndex = idOfAction;
            ChangeInputActionCommand.Execute(null);
        }

        /// <summary>
        /// Output action ids are shifted down by one, so idOfAction 1 becomes index 0. Input action
        /// ids and SetOutputActionBypass indexes are passed as given.
        /// </summary>
        public void SetOutputActionEnable(bool enableTrigger, int idOfAction)
        {
            outputActionCmdData = new OutputActionCmdDataSetEnabled(enableTrigger);
            selectedOutputActionIndex = idOfAction - 1;
            ChangeOutputActionCommand.Execute(null);
        }

        public void SetOutputActionOneShot(bool oneShot, int idOfAction)
        {
            outputActionCmdData = new OutputActionCmdDataSetOneShot(oneShot);
            selectedOutputActionIndex = idOfAction - 1;
            ChangeOutputActionCommand.Execute(null);
        }
        #endregion IUpdatesCueInputOutputAction implementation
        #region IUpdatesCueAutoTransition implementation
        /// <summary>
        /// Sends the time for the selected cue through OnSetAutoTransitionTime. A null time is
        /// ignored, which leaves the previous value stored and sends nothing.
        /// </summary>
        public void SetAutoTransitionTime(Timecode transitionTime)
        {
            if (transitionTime != null)
            {
                autoTransitionTime = transitionTime;
                SetAutoTransitionTimeCommand.Execute(null);
            }
        }
        #endregion IUpdatesCueAutoTransition implementation
        #region IUpdatesCueInformation implementation
        /// <summary>
        /// Wraps the raw number in CueGroupId. Nothing is compared with the snapshot, so the value
        /// is sent even when unchanged.
        /// </summary>
        public void SetGroupValue(int group)
        {
            cueGroupId = new CueGroupId(group);
            SetGroupValueCommand.Execute(null);
        }
        #endregion IUpdatesCueInformation implementation

        #region IUpdatesAutomationModifiers Implementation
        /// <summary>
        /// Column-wide bypass for one input action index. The event carries no cue id, and this
        /// path does not need CueListParams.
        /// </summary>
        public void SetInputActionBypass(bool bypass, int inputActionIndex)
        {
            inputActionBypass = bypass;
            selectedInputActionIndex = inputActionIndex;
            SetSkipAllInputActionCommand.Execute(null);
        }

        public void SetOutputActionBypass(bool bypass, int outputActionIndex)
        {
            outputActionBypass = bypass;
            selectedOutputActionIndex = outputActionIndex;
            SetSkipAllOutputActionCommand.Execute(null);
        }

        /// <summary>
        /// Passes -1 in place of a column index, as SetOutputActionsBypass does. How -1 is read is
        /// up to the receiver of the column event.
        /// </summary>
        public void SetInputActionsBypass(bool bypass)
        {
            SetInputActionBypass(bypass, -1);
        }

        public void SetOutputActionsBypass(bool bypass)
        {
            SetOutputActionBypass(bypass, -1);
        }

        /// <summary>
        /// Targets index 0, the same column SetTriggerTime edits.
        /// </summary>
        public void SetTriggerTimesBypass(bool bypass)
        {
            SetInputActionBypass(bypass, 0);
        }
        #endregion IUpdatesAutomationModifiers Implementation

        #region ICueListEditActions Implementation
        /// <summary>
        /// Records the id, then requests selection only when it is non-zero and differs from the
        /// snapshot's selection. Example: with cue 5 selected, a request for 5 or for 0 sends
        /// nothing, and a request for 7 sends.
        /// </summary>
        public void SetCueSelected(int cueId)
        {
            if (CueListParams == null)
            {
                return;
            }

            // Stored before the checks, so copy and move see the requested id even when it is 0 or
            // already selected.
            targetCueId = cueId;

            if ((targetCueId != 0) && CueListParams.SelectedCueId != cueId)
            {
                SelectCueCommand.Execute(null);
            }
        }

        /// <summary>
        /// Has no snapshot check, so firing works before any CueListParams arrives, and repeated
        /// calls each fire.
        /// </summary>
        public void FireCue(int cueId)
        {
            fireCueId = cueId;
            FireCueCommand.Execute(null);
        }

        /// <summary>
        /// Stores the requested value and runs the command only if it differs from the snapshot, so
        /// redundant events are not sent. The bypass and flag setters below follow the same rule.
        /// With no snapshot, the value is not even stored.
        /// </summary>
        public void SetGoBypass(bool bypass)
        {
            if (CueListParams == null)
            {
                return;
            }
            goBypass = bypass;
            if (goBypass != CueListParams.GoBypass)
            {
                SetGoBypassCommand.Execute(null);
            }
        }

        public void SetSceneIdBypass(bool bypass)
        {
            if (CueListParams == null)
            {
                return;
            }
            sceneIdBypass = bypass;
            if (sceneIdBypass != CueListParams.SceneIdBypass)
            {
                SetSceneIdBypassCommand.Execute(null);
            }
        }

        /// <summary>
        /// Toggles the cue's Skip flag from the snapshot, like SetCueLocked does for Locked; an
        /// unknown id sends nothing.
        /// </summary>
        public void SetCueSkip(int cueId)
        {
            if (CueListParams == null)
            {
                return;
            }

            skipCueId = cueId;

            foreach (var cl in CueListParams.CueList)
            {
                if (cl.UniqueId == skipCueId)
                {
                    cueSkip = !cl.Skip;
                    SetCueSkipCommand.Execute(null);
                    return;
                }
            }
        }

        /// <summary>
        /// Compared with AllSkipped, the snapshot's aggregate flag, rather than with any single
        /// cue.
        /// </summary>
        public void SetAllSkip(bool skip)
        {
            if (CueListParams == null)
            {
                return;
            }

            allSkip = skip;

            if (allSkip != CueListParams.AllSkipped)
            {
                SetAllSkipCommand.Execute(null);
            }
        }

        public void SetSkipBypass(bool bypass)
        {
            if (CueListParams == null)
            {
                return;
            }
            skipBypass = bypass;
            if (skipBypass != CueListParams.SkipBypass)
            {
                SetSkipBypassCommand.Execute(null);
            }
        }

        public void SetTransitionBypass(bool bypass)
        {
            if (CueListParams == null)
            {
                return;
            }
            transitionBypass = bypass;
            if (transitionBypass != CueListParams.TransitionBypass)
            {
                SetTransitionBypassCommand.Execute(null);
            }
        }

        public void SetCrossfadeBypass(bool bypass)
        {
            if (CueListParams == null)
            {
                return;
            }
            crossfadeBypass = bypass;
            if (crossfadeBypass != CueListParams.CrossfadeBypass)
            {
                SetCrossfadeBypassCommand.Execute(null);
            }
        }

        public void SetGroupEditBypass(bool bypass)
        {
            if (CueListParams == null)
            {
                return;
            }
            groupEditBypass = bypass;
            if (groupEditBypass != CueListParams.GroupEditBypass)
            {
                SetGroupEditBypassCommand.Execute(null);
            }
        }

        public void SetGroupEditAll(bool all)
        {
            if (CueListParams == null)
            {
                return;
            }
            groupEditAll = all;
            if (groupEditAll != CueListParams.GroupEditAll)
            {
                SetGroupEditAllCommand.Execute(null);
            }
        }


        /// <summary>
        /// This property raises a change notification, so bindings see updates made through
        /// SetSelectedCueCanBeEditied.
        /// </summary>
        public bool SelectedCueCanBeEdited
        {
            get { return selectedCueCanBeEdited; }
            set
            {
                if (value == selectedCueCanBeEdited) return;
                selectedCueCanBeEdited = value;
                OnPropertyChanged("SelectedCueCanBeEdited");
            }
        }
        /// <summary>
        /// Only updates the local bindable flag; nothing is sent to the assigner.
        /// </summary>
        public void SetSelectedCueCanBeEditied(bool canBeEdited)
        {
            SelectedCueCanBeEdited = canBeEdited;
        }

        /// <summary>
        /// Same compare-before-send rule as the boolean flags, using enum equality against the
        /// snapshot's LockMode.
        /// </summary>
        public void SetLockMode(CueLockMode lockMode)
        {
            if (CueListParams == null)
            {
                return;
            }
            cueLockMode = lockMode;
            if (cueLockMode != CueListParams.LockMode)
            {
                SetLockModeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Clears the list first so a null argument leaves no stale list behind. The event pairs
        /// the list with targetCueId from the last SetCueSelected or SetCueNewNumber call.
        /// </summary>
        public void CopyCue(List<int> editList)
        {
            cueEditList = null;

            if (editList != null)
            {
                cueEditList = editList;
                CopyCueCommand.Execute(null);
            }
        }

        /// <summary>
        /// Same shape as CopyCue, but it sends a move event.
        /// </summary>
        public void MoveCue(List<int> editList)
        {
            cueEditList = null;

            if (editList != null)
            {
                cueEditList = editList;
                MoveCueCommand.Execute(null);
            }
        }

        /// <summary>
        /// Sends one delete event per id, in list order, each carrying only that id. A null or
        /// empty list sends nothing, and a duplicated id is sent twice.
        /// </summary>
        public void DeleteCue(List<int> editList)
        {
            if (editList != null)
            {
                foreach (var id in editList)
                {
                    deleteCueId = id;
                    DeleteCueCommand.Execute(null);
                }
            }
        }
        #endregion ICueListEditActions Implementation
        #endregion Methods
        #region Event Consumers
        //  ***********************************************************
        //                         Event Consumers
        //  ***********************************************************

        void OnProgressDisplayChanged(object sender, ValueEventArgs e)
        {
            // The update runs inside UpdateUI. Events that are not crossfade/transition progress
            // args are ignored.
            UpdateUI(() =>
            {
                var progress = e as CueNavigatorCrossfadeTransitionProgressValueEventArgs;

                if (progress != null)
                {
                    // When progress moves to a different cue, both values are first set to 0, so
                    // bindings see a drop to zero before the new cue's values. These resets are
                    // raised while CurrentProgressCueId still holds the old id, and a value
                    // already at 0 raises nothing.
                    if (CurrentProgressCueId != progress.UniqueId)
                    {
                        CurrentCueCrossfadeProgress = 0.0;
                        CurrentCueTransitionProgress = 0.0;
                    }

                    CurrentProgressCueId = progress.UniqueId;
                    CurrentCueCrossfadeProgress = progress.CrossfadeProgress;
                    CurrentCueTransitionProgress = progress.TransitionProgress;
                }
            });
        }
        /// <summary>
        /// Other event types leave CueListParams unchanged, so the last snapshot stays in force.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            //  Determine the control (if any to which this event applies).
            var u = e as CueNavigatorValueEventArgs;
            if (u != null)
            {
                CueListParams = u;
            }
        }
        #endregion Event Consumers
        #region Command Handlers
        //  ************************************************************
        //                         Command Handlers
        //  ************************************************************

        void OnChangeCueName(object parameter)
        {
            // Handlers that read SelectedCueId need both the event control and a snapshot. If
            // either is missing, the stored value is dropped without sending.
            if ((EventAssignerControl != null) && (CueListParams != null))
            {
                EventAssignerControl.Send(new SetCueNameValueEventArgs(CueListParams.SelectedCueId, newCueName));
            }
        }

        void OnChangeNotes(object parameter)
        {
            if ((EventAssignerControl != null) && (CueListParams != null))
            {
                EventAssignerControl.Send(new SetCueNotesValueEventArgs(CueListParams.SelectedCueId, newCueNotes));
            }
        }

        void OnChangeCueNumber(object parameter)
        {
            if ((EventAssignerControl != null) && (CueListParams != null))
            {
                // Sends targetCueId rather than the selection, so the id given to SetCueNewNumber
                // is the cue that gets renumbered.
                EventAssignerControl.Send(new SetCueNumberValueEventArgs(targetCueId, newCueNumber));
            }
        }

        void OnChangeInputAction(object parameter)
        {
            if ((EventAssignerControl != null) && (CueListParams != null))
            {
                // Pairs the selected cue with the last stored index and command data, both set by
                // whichever trigger or action method ran just before.
                EventAssignerControl.Send(new InputActionCmdEventArgs(CueListParams.SelectedCueId, selectedInputActionIndex, inputActionCmdData));
            }
        }

        void OnChangeOutputAction(object parameter)
        {
            if ((EventAssignerControl != null) && (CueListParams != null))
            {
                EventAssignerControl.Send(new OutputActionCmdEventArgs(CueListParams.SelectedCueId, selectedOutputActionIndex, outputActionCmdData));
            }
        }

        /// <summary>
        /// Handlers from here on use only stored fields, so they need just the event control. A
        /// null control means nothing is sent.
        /// </summary>
        void OnSetSkipAllInputAction(object parameter)
        {
            EventAssignerControl?.Send(new SetSkipInputActionColumnEventArgs(selectedInputActionIndex, inputActionBypass));
        }

        void OnSetSkipAllOutputAction(object parameter)
        {
            EventAssignerControl?.Send(new SetSkipOutputActionColumnEventArgs(selectedOutputActionIndex, outputActionBypass));
        }

        void OnSelectCue(object parameter)
        {
            EventAssignerControl?.Send(new SelectCueValueEventArgs(targetCueId));
        }

        void OnFireCue(object parameter)
        {
            EventAssignerControl?.Send(new FireCueValueEventArgs(fireCueId));
        }

        void OnSetGoBypass(object parameter)
        {
            EventAssignerControl?.Send(new SetGoBypassValueEventArgs(goBypass));
        }

        void OnSetCueSkip(object parameter)
        {
            EventAssignerControl?.Send(new SetCueSkipValueEventArgs(skipCueId, cueSkip));
        }

        void OnSetSkipBypass(object parameter)
        {
            EventAssignerControl?.Send(new SetSkipBypassValueEventArgs(skipBypass));
        }

        void OnSetAllSkip(object parameter)
        {
            EventAssignerControl?.Send(new SetSkipAllValueEventArgs(allSkip));
        }

        void OnSetTransitionBypass(object parameter)
        {
            EventAssignerControl?.Send(new SetTransitionBypassValueEventArgs(transitionBypass));
        }

        void OnSetCrossfadeBypass(object parameter)
        {
            EventAssignerControl?.Send(new SetCrossfadeBypassValueEventArgs(crossfadeBypass));
        }

        void OnSetGroupEditBypass(object parameter)
        {
            EventAssignerControl?.Send(new SetGroupEditBypassValueEventArgs(groupEditBypass));
        }

        void OnSetGroupEditAll(object parameter)
        {
            EventAssignerControl?.Send(new SetGroupEditAllValueEventArgs(groupEditAll));
        }

        /// <summary>
        /// targetCueId holds whatever the last selection or renumber request stored, and is 0 if
        /// neither has run.
        /// </summary>
        void OnCopyCue(object parameter)
        {
            EventAssignerControl?.Send(new DuplicateCueValueEventArgs(targetCueId, cueEditList));
        }

        void OnMoveCue(object parameter)
        {
            EventAssignerControl?.Send(new MoveCueValueEventArgs(targetCueId, cueEditList));
        }

        /// <summary>
        /// Reads deleteCueId, which DeleteCue rewrites before every Execute, so each run sends
        /// exactly one id.
        /// </summary>
        void OnDeleteCue(object parameter)
        {
            EventAssignerControl?.Send(new DeleteCueValueEventArgs(deleteCueId));
        }

        void OnSetAutoTransitionTime(object parameter)
        {
            if ((EventAssignerControl != null) && (CueListParams != null))
            {
                EventAssignerControl.Send(new SetCueTransitionTimeValueEventArgs(CueListParams.SelectedCueId, autoTransitionTime));
            }
        }

        void OnSetGroupValue(object parameter)
        {
            if ((EventAssignerControl != null) && (CueListParams != null))
            {
                EventAssignerControl.Send(new SetCueGroupValueEventArgs(CueListParams.SelectedCueId, cueGroupId));
            }
        }

        void OnSetSceneIdBypass(object parameter)
        {
            EventAssignerControl?.Send(new SetSceneIdBypassValueEventArgs(sceneIdBypass));
        }

        /// <summary>
        /// cueLocked is the inverted flag computed in SetCueLocked. A direct binding to
        /// SetCueLockedCommand resends the last computed pair.
        /// </summary>
        void OnSetCueLocked(object parameter)
        {
            EventAssignerControl?.Send(new SetCueLockedValueEventArgs(lockCueId, cueLocked));
        }

        /// <summary>
        /// Sends the mode stored by SetLockMode. That method skips the send when the mode matches
        /// the snapshot, but this handler does not.
        /// </summary>
        void OnSetLockMode(object parameter)
        {
            EventAssignerControl?.Send(new SetLockModeValueEventArgs(cueLockMode));
        }
        #endregion Command Handlers
    }
}
