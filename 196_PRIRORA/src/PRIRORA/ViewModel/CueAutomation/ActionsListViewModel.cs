using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.ViewModel.CueAutomation
{
    /// <summary>
    /// The actions of the selected cue, and the settings of the selected action, as the action
    /// viewers edit them. The selected cue comes from the control system; the action index is the
    /// operator's choice, 1-based, with 0 meaning no action. A change of either reloads the
    /// selected action's settings (<see cref="RefreshSelectedActionProperties"/>).
    /// </summary>
    public abstract class ActionsListViewModel : UIFramework.ViewModel
    {
        private readonly int maxGpios;
        private int selectedCueId;
        private int selectedActionIndex;
        private bool selectedActionArmed;
        private bool selectedActionOneShot;
        private bool selectedActionAllMidiChannels;
        private MidiMessage.Command selectedActionMidiCommand = MidiMessage.Command.NoteOn;
        private List<bool> selectedActionGpiValid;
        private List<bool> selectedActionGpiInOut;
        private List<Gpio.State> selectedActionGpiLiveState;
        private int selectedActionEventUniqueId = -1;
        private int selectedActionEventModuleUniqueId = -1;

        protected ActionsListViewModel(int maxGpios)
        {
            this.maxGpios = maxGpios;

            SelectedActionMidiChannel = new MidiChannelPropertyViewModel();
            SelectedActionMidiNoteNumber = new MidiNoteNumberPropertyViewModel();
            SelectedActionMidiNoteVelocity = new MidiNoteVelocityPropertyViewModel();
            SelectedActionMidiProgramNumber = new MidiProgramNumberPropertyViewModel();
            SelectedActionMidiControlNumber = new MidiControlNumberPropertyViewModel();
            SelectedActionMidiControlValue = new MidiControlValuePropertyViewModel();

            ResetSelectedActionGpiLiveState();
        }

        /// <summary>The unique id of the cue whose actions are shown.</summary>
        public int SelectedCueId
        {
            get { return selectedCueId; }
            set
            {
                selectedCueId = value;
                OnPropertyChanged(nameof(SelectedCueId));
                // A new list for the cue may have arrived, so the selected action is reloaded even
                // when the id is unchanged.
                RefreshSelectedActionProperties();
            }
        }

        /// <summary>The selected action, 1-based; 0 when none is selected.</summary>
        public int SelectedActionIndex
        {
            get { return selectedActionIndex; }
            set
            {
                if (selectedActionIndex == value)
                {
                    return;
                }

                selectedActionIndex = value;
                OnPropertyChanged(nameof(SelectedActionIndex));
                RefreshSelectedActionProperties();
            }
        }

        public bool SelectedActionArmed
        {
            get { return selectedActionArmed; }
            set
            {
                selectedActionArmed = value;
                OnPropertyChanged(nameof(SelectedActionArmed));
            }
        }

        public bool SelectedActionOneShot
        {
            get { return selectedActionOneShot; }
            set
            {
                selectedActionOneShot = value;
                OnPropertyChanged(nameof(SelectedActionOneShot));
            }
        }

        public bool SelectedActionAllMidiChannels
        {
            get { return selectedActionAllMidiChannels; }
            set
            {
                selectedActionAllMidiChannels = value;
                OnPropertyChanged(nameof(SelectedActionAllMidiChannels));
            }
        }

        public MidiMessage.Command SelectedActionMidiCommand
        {
            get { return selectedActionMidiCommand; }
            set
            {
                selectedActionMidiCommand = value;
                OnPropertyChanged(nameof(SelectedActionMidiCommand));
            }
        }

        /// <summary>The MIDI channel shown 1 to 16.</summary>
        public MidiChannelPropertyViewModel SelectedActionMidiChannel { get; private set; }

        public MidiNoteNumberPropertyViewModel SelectedActionMidiNoteNumber { get; private set; }

        public MidiNoteVelocityPropertyViewModel SelectedActionMidiNoteVelocity { get; private set; }

        /// <summary>The program number shown 1-based.</summary>
        public MidiProgramNumberPropertyViewModel SelectedActionMidiProgramNumber { get; private set; }

        public MidiControlNumberPropertyViewModel SelectedActionMidiControlNumber { get; private set; }

        public MidiControlValuePropertyViewModel SelectedActionMidiControlValue { get; private set; }

        /// <summary>
        /// Per GPIO (index 0 is GPIO 1): true when the port routed to the selected action has it,
        /// as its live states report.
        /// </summary>
        public List<bool> SelectedActionGpiValid
        {
            get { return selectedActionGpiValid; }
            private set
            {
                selectedActionGpiValid = value;
                OnPropertyChanged(nameof(SelectedActionGpiValid));
            }
        }

        /// <summary>Per GPIO: true when the selected action uses it.</summary>
        public List<bool> SelectedActionGpiInOut
        {
            get { return selectedActionGpiInOut; }
            set
            {
                selectedActionGpiInOut = value;
                OnPropertyChanged(nameof(SelectedActionGpiInOut));
            }
        }

        /// <summary>Per GPIO: its live state on the port routed to the selected action.</summary>
        public List<Gpio.State> SelectedActionGpiLiveState
        {
            get { return selectedActionGpiLiveState; }
            private set
            {
                selectedActionGpiLiveState = value;
                OnPropertyChanged(nameof(SelectedActionGpiLiveState));
            }
        }

        /// <summary>The event of an event action; -1 for none.</summary>
        public int SelectedActionEventUniqueId
        {
            get { return selectedActionEventUniqueId; }
            set
            {
                selectedActionEventUniqueId = value;
                OnPropertyChanged(nameof(SelectedActionEventUniqueId));
            }
        }

        /// <summary>The event module of an event action; -1 for none.</summary>
        public int SelectedActionEventModuleUniqueId
        {
            get { return selectedActionEventModuleUniqueId; }
            set
            {
                selectedActionEventModuleUniqueId = value;
                OnPropertyChanged(nameof(SelectedActionEventModuleUniqueId));
            }
        }

        /// <summary>True when the selected action has a type that can be applied.</summary>
        public abstract bool SelectedActionIsConfigured { get; }

        /// <summary>Sends the settings shown for the selected action to the control system.</summary>
        public abstract void ApplyCurrentSettings();

        /// <summary>Changes only the armed and one-shot flags of the selected action.</summary>
        public abstract void ArmOneShot(bool arm, bool oneShot);

        /// <summary>Reloads the selected action's settings from the last received list.</summary>
        protected abstract void RefreshSelectedActionProperties();

        /// <summary>Shows the live GPIO states of the port routed to the selected action.</summary>
        protected abstract void RefreshSelectedActionGpiLiveState();

        /// <summary>Clears every setting of the selected action.</summary>
        protected void ResetSelectedActionProperties()
        {
            SelectedActionArmed = false;
            SelectedActionOneShot = false;
            ResetSelectedActionMidiProperties();
            ResetSelectedActionGpiProperties();
            SelectedActionEventUniqueId = -1;
            SelectedActionEventModuleUniqueId = -1;
        }

        protected void ResetSelectedActionMidiProperties()
        {
            SelectedActionAllMidiChannels = false;
            SelectedActionMidiCommand = MidiMessage.Command.NoteOn;
            SelectedActionMidiChannel.Reset();
            SelectedActionMidiNoteNumber.Reset();
            SelectedActionMidiNoteVelocity.Reset();
            SelectedActionMidiProgramNumber.Reset();
            SelectedActionMidiControlNumber.Reset();
            SelectedActionMidiControlValue.Reset();
        }

        /// <summary>Marks every GPIO unused.</summary>
        protected virtual void ResetSelectedActionGpiProperties()
        {
            SelectedActionGpiInOut = Enumerable.Repeat(false, maxGpios).ToList();
        }

        /// <summary>Takes the live states, and which GPIOs exist, from the routed port's states.</summary>
        protected void SetSelectedActionGpiLiveState(GpioCollection states)
        {
            SelectedActionGpiValid = Enumerable.Range(1, maxGpios).Select(number => states.Numbers.Contains(number)).ToList();
            SelectedActionGpiLiveState = Enumerable.Range(1, maxGpios).Select(states.GetGpioState).ToList();
        }

        /// <summary>No routed port: no GPIO exists and every live state is unknown.</summary>
        protected void ResetSelectedActionGpiLiveState()
        {
            SelectedActionGpiValid = Enumerable.Repeat(false, maxGpios).ToList();
            SelectedActionGpiLiveState = Enumerable.Repeat(Gpio.State.Unknown, maxGpios).ToList();
        }
    }

    /// <summary>
    /// The action list of one direction, whose action types are <typeparamref name="TActionType"/>.
    /// The type chosen for the selected action can differ from the one last applied to it until
    /// the settings are applied.
    /// </summary>
    public abstract class ActionsListViewModel<TActionType> : ActionsListViewModel
    {
        private TActionType selectedActionType;
        private TActionType appliedSelectedActionType;

        protected ActionsListViewModel(int maxGpios)
            : base(maxGpios)
        {
        }

        /// <summary>The action type chosen for the selected action.</summary>
        public TActionType SelectedActionType
        {
            get { return selectedActionType; }
            set
            {
                selectedActionType = value;
                OnPropertyChanged(nameof(SelectedActionType));
                OnPropertyChanged(nameof(SelectedActionIsConfigured));
            }
        }

        /// <summary>The type of the selected action as the control system holds it.</summary>
        public TActionType AppliedSelectedActionType
        {
            get { return appliedSelectedActionType; }
            private set
            {
                appliedSelectedActionType = value;
                OnPropertyChanged(nameof(AppliedSelectedActionType));
            }
        }

        /// <summary>Records the received type; the choice shown follows it.</summary>
        protected void SetAppliedActionType(TActionType actionType)
        {
            AppliedSelectedActionType = actionType;
            SelectedActionType = actionType;
        }
    }
}
