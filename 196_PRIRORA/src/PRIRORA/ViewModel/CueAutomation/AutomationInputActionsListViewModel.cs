using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.EventLib;

namespace PRIRORA.ViewModel.CueAutomation
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Custom VM to work with InputActionViewer. Derived from InputActionsListViewModel, but with a specific Action list
    /// specific ActionCollectionModification events, used by the Automation module.
    /// </summary>
    public sealed class AutomationInputActionsListViewModel : ActionsListViewModel<InputActionType>
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("AutomationInputActionsListViewModel");

        // Max number of GPIs supported by this interface.
        public const int MaxGpis = 12;

        // Default GPI mode is Status, meaning GPI status is just reported by the GPI event
        // and the GPIO router is not modified (visible to other paths). The other action type, Function, activates
        // the GPI which will cause it to become visible in the router, and take the GPIO state chosen by
        // SelectedActionGpiMode[].
        public const Gpi.State DefaultGpiMode = Gpi.State.Status;

        // Single instance of the view model.
        private static readonly Lazy<AutomationInputActionsListViewModel> _instance =
            new Lazy<AutomationInputActionsListViewModel>(() => new AutomationInputActionsListViewModel());

        /// <summary>
        /// Get the singleton instance.
        /// </summary>
        public static AutomationInputActionsListViewModel Instance
        {
            get { return _instance.Value; }
        }

        // Assigner control carrying the input actions of the selected cue.
        private readonly AutoEventAssignerControl _inputActionsList;

        // Most recent input actions list received for the selected cue.
        private InputActionsListValueEventArgs _selectedInputActionsList;

        private List<Gpi.State> _selectedActionGpiMode;

        // Sync lock.
        private readonly object _syncRoot = new object();

        /// <summary>
        /// This private constructor creates the singleton instance.
        /// </summary>
        private AutomationInputActionsListViewModel()
            : base(MaxGpis)
        {
            // Initialize internal state.
            ResetSelectedActionProperties();

            // Create a new input Action list assigner control, which Can subscribe to
            // by the window that invokes this VM. Send and Receive labels are mandatory but unused in this case.
            // Note AssignableControl can't have listeners in the constructor, so we use function lambdas.
            _inputActionsList = new AutoEventAssignerControl(@"SelectedCueInputActions", AssignerRegularity.Regular, 0, 0);
            // Get the new data via Assigner.
            _inputActionsList.DisplayChanged += (sender, msg) => ReceiveNewAutomationInfo(sender, msg);

            // Assign to Assigner.
            Assigner.TheAssigner.AssignByName(_inputActionsList, "Selected Cue Input Actions", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.standardUserFolder); 

            // Create a new GPO Action list assigner control, which Can subscribe to
            // by the window that invokes this VM. Send and Receive labels are mandatory but unused in this case.
            // Note AssignableControl can't have listeners in the constructor, so we use function lambdas.
            AutoEventAssignerControl liveAutomationAcXxtionList = new AutoEventAssignerControl(@"All Ports GPI States", AssignerRegularity.Regular, 0, 0);
            // Live GPI states come on a separate control so they can refresh the display without
            // replacing the selected cue's action list.
            liveAutomationAcXxtionList.DisplayChanged += (sender, msg) => ReceiveLiveGpoActions(sender, msg);

            // Assign to Assigner.
            Assigner.TheAssigner.AssignByName(liveAutomationAcXxtionList, "All Ports GPI States", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.standardUserFolder);
        }

        /// <summary>
        /// Action settings for the currently selected Input Action on the AutomationCue selected above.
        /// </summary>
        private InputActionEventArgs SelectedActionSettings
        {
            get
            {
                // Block changes to SelectedActionIndex and _selectedInputActionsList, since we need to do 2 things here and must not be interrupted.
                var temp = SelectedActionIndex;
                // Index 0 means no action is selected; stored actions are keyed from 0, so UI
                // index 1 looks up key 0.
                if (temp == 0)
                    return null;

                // The field is read once into a local so both checks and the lookup use the same
                // list even if a new one arrives meanwhile.
                var data = _selectedInputActionsList;
                if (data == null)
                    return null;

                InputActionEventArgs inputAction;
                if (!data.InputActions.TryGetValue(temp - 1, out inputAction)) // Action index is base-1.
                    return null;

                return inputAction;
            }
        }

        /// <summary>
        /// Routing link ID between the currently selected cue and the property group.
        /// </summary>
        private int SelectedActionRoutingDestUid
        {
            get
            {
                // SelectedActionIndex is 1-based and 0 means no action, so index 3 reads
                // RoutingUids[2]; no selection, no list or a short array gives -1, which is then
                // compared against live GPI port UIDs.
                int index = SelectedActionIndex - 1;  // index is [1...N] but RoutingId[] is [0...N-1].
                var data = _selectedInputActionsList;
                return index >= 0 && data != null && data.RoutingUids.Length > index
                    ? data.RoutingUids[index]
                    : -1;
            }
        }

        /// <summary>
        /// Reflection of Gpio mode for each GPI of the selected Action.
        /// </summary>
        public List<Gpi.State> SelectedActionGpiMode
        {
            get { return _selectedActionGpiMode; }
            set
            {
                _selectedActionGpiMode = value;
                OnPropertyChanged("SelectedActionGpiMode");
            }
        }

        /// <summary>
        /// When this VM is selected by the user to show the Automation viewer, we need to ask for the live GPI states.
        /// </summary>
        public GpoStatesListValueEventArgs LatestLiveGpiStates { get; private set; }

        /// <summary>
        /// MIDI Action settings for the currently selected Action.
        /// </summary>
        private MidiInputActionEventArgs PendingMidiActionSettings
        {
            get
            {
                // The UI shows MIDI channels as 1 to 16 while the message takes 0 to 15, so a
                // displayed channel 1 is sent as 0.
                int channelZeroBased = SelectedActionMidiChannel.Value - 1;

                MidiMessage message;
                switch (SelectedActionMidiCommand)
                {
                case MidiMessage.Command.NoteOn:
                    message = MidiMessage.BuildNoteOn(channelZeroBased, 
                        SelectedActionMidiNoteNumber.Value, 
                        SelectedActionMidiNoteVelocity.Value);
                    break;

                case MidiMessage.Command.NoteOff:
                    // A Note Off trigger is always built with velocity 0; the velocity field only
                    // applies to Note On.
                    message = MidiMessage.BuildNoteOff(channelZeroBased, 
                        SelectedActionMidiNoteNumber.Value, 
                        (byte)0);
                    break;

                case MidiMessage.Command.ProgramChange:
                    // Program numbers are shown 1-based and stored 0-based, so a displayed program
                    // 1 goes out as 0; RefreshMidiProperties adds the 1 back.
                    message = MidiMessage.BuildProgramChange(channelZeroBased, 
                        (byte)(SelectedActionMidiProgramNumber.Value - 1));
                    break;

                case MidiMessage.Command.ControlChange:
                    message = MidiMessage.BuildControlChange(channelZeroBased, 
                        SelectedActionMidiControlNumber.Value, 
                        SelectedActionMidiControlValue.Value);
                    break;

                // For any other command this returns null, and ApplyCurrentSettings still sends a
                // Set command wrapping that null.
                default:
                    TraceSource.TraceEvent(TraceEventType.Error, 0, 
                        "SendNewSettingsToServer: unsupported MIDI command type {0}", SelectedActionMidiCommand);
                    return null;
                }

                return new MidiInputActionEventArgs(message, 
                    SelectedActionArmed, 
                    SelectedActionOneShot, 
                    SelectedActionAllMidiChannels);
            }
        }

        /// <summary>
        /// GPI Action settings for the currently selected Action.
        /// </summary>
        private GpioInputActionEventArgs PendingGpiActionSettings
        {
            get
            {
                var gpiCollection = new GpiCollection();
                for (int index = 0; index < MaxGpis; ++index)
                {
                    // A GPI is included only when it is both valid and marked as in use; its mode
                    // comes from SelectedActionGpiMode at the same index, so that list must hold
                    // at least MaxGpis entries.
                    if (SelectedActionGpiValid[index] && SelectedActionGpiInOut[index])
                    {
                        // GPI number is base 1!
                        gpiCollection.AddGpi(new Gpi(index + 1, SelectedActionGpiMode[index]));
                    }
                }
                // Prepare msg args args
                return new GpioInputActionEventArgs(gpiCollection, SelectedActionArmed, SelectedActionOneShot);
            }
        }

        /// <summary>
        /// Event Action settings for the currently selected Action.
        /// </summary>
        private EventInputActionEventArgs PendingEventActionSettings
        {
            get
            {
                return new EventInputActionEventArgs(
                    new EventModuleInfo(SelectedActionEventUniqueId, SelectedActionEventModuleUniqueId), 
                    SelectedActionArmed, 
                    SelectedActionOneShot);
            }
        }

        /// <summary>
        /// Wrap a command for the currently selected cue and action.
        /// </summary>
        private InputActionCmdEventArgs MakeData(InputActionCmdData cmdData)
        {
            return new InputActionCmdEventArgs(SelectedCueId, SelectedActionIndex, cmdData);
        }

        /// <summary>
        /// Send new configuration settings to the server.
        /// </summary>
        public override void ApplyCurrentSettings()
        {
            switch (SelectedActionType)
            {
            // Choosing None or Unknown deletes the action on the server rather than leaving the
            // stale trigger in place.
            case InputActionType.None:
            case InputActionType.Unknown:
                _inputActionsList.Send(MakeData(new InputActionCmdDataDelete()));
                break;

            case InputActionType.Midi:
                var midiSettings = PendingMidiActionSettings;
                _inputActionsList.Send(MakeData(new InputActionCmdDataSet(midiSettings)));
                break;

            case InputActionType.Gpio:
                var gpiSettings = PendingGpiActionSettings;
                _inputActionsList.Send(MakeData(new InputActionCmdDataSet(gpiSettings)));
                break;

            case InputActionType.Event:
                var eventSettings = PendingEventActionSettings;
                _inputActionsList.Send(MakeData(new InputActionCmdDataSet(eventSettings)));
                break;
            }
        }

        /// <summary>
        /// Refresh properties based on the currently selected Action.
        /// </summary>
        protected override void RefreshSelectedActionProperties()
        {
            // The lock keeps a received list from replacing _selectedInputActionsList while the
            // type and the detail properties are read from it, so both come from one list.
            lock (_syncRoot)
            {
                var pendingData = SelectedActionSettings;
                if (pendingData == null)
                    SetAppliedActionType(InputActionType.None);
                else
                {
                    // Arm and one-shot are shared by all action types, so they are copied before
                    // branching on the concrete type.
                    SelectedActionArmed = pendingData.Armed;
                    SelectedActionOneShot = pendingData.OneShot;

                    if (pendingData is MidiInputActionEventArgs)
                        SetAppliedActionType(InputActionType.Midi);
                    else if (pendingData is GpioInputActionEventArgs)
                        SetAppliedActionType(InputActionType.Gpio);
                    else if (pendingData is EventInputActionEventArgs)
                        SetAppliedActionType(InputActionType.Event);
                    else
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, 
                            "Unknown Input Action type {0}", pendingData);
                        SetAppliedActionType(InputActionType.Unknown);
                    }
                }

                // The switch uses the type just applied, so an unknown or missing action falls to
                // the reset branch and clears stale values.
                switch (AppliedSelectedActionType)
                {
                case InputActionType.Midi:
                    RefreshMidiProperties();
                    break;
                case InputActionType.Gpio:
                    RefreshGpiProperties();
                    break;
                case InputActionType.Event:
                    RefreshEventProperties();
                    break;
                default:
                    ResetSelectedActionProperties();
                    break;
                }
            }           
        }

        /// <summary>
        /// Refresh MIDI Action properties based on the currently selected Action.
        /// </summary>
        private void RefreshMidiProperties()
        {
            lock (_syncRoot)
            {
                MidiInputActionEventArgs data = SelectedActionSettings as MidiInputActionEventArgs;
                if (data == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, 
                        "RefreshMidiProperties: Expected MIDI data");
                    return;
                }

                SelectedActionMidiCommand = data.Message.GetCommand();
                // The stored channel is 0-based; adding 1 gives the 1 to 16 shown in the UI,
                // matching the subtraction made when sending.
                SelectedActionMidiChannel.Display((byte)(data.Message.Channel + 1));
                SelectedActionAllMidiChannels = data.RespondToAllChannels;

                if (SelectedActionMidiCommand == MidiMessage.Command.NoteOn || SelectedActionMidiCommand == MidiMessage.Command.NoteOff)
                {
                    SelectedActionMidiNoteNumber.Display(data.Message.GetNote());
                    SelectedActionMidiNoteVelocity.Display(data.Message.GetVelocity());
                }
                else if (SelectedActionMidiCommand == MidiMessage.Command.ProgramChange)
                {
                    SelectedActionMidiProgramNumber.Display((byte)(data.Message.GetProgram() + 1));
                }
                else if (SelectedActionMidiCommand == MidiMessage.Command.ControlChange)
                {
                    SelectedActionMidiControlNumber.Display(data.Message.GetControllerNumber());
                    SelectedActionMidiControlValue.Display(data.Message.GetControllerValue());
                }
                else
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, 
                        "RefreshMidiProperties: Unknown MIDI message command.");
                }
            }
        }
        
        /// <summary>
        /// Refresh GPI Action properties based on the currently selected Action.
        /// </summary>
        private void RefreshGpiProperties()
        {
            lock (_syncRoot)
            {
                var data = SelectedActionSettings as GpioInputActionEventArgs;
                if (data == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0,
                        "RefreshGpiProperties: Expected GPI input data");
                    return;
                }

                var gpis = data.Message.GpiList;
                // Every GPI starts unused and in the default mode, so GPIs missing from the
                // received list show as cleared rather than keeping values from a previously
                // selected action.
                var gpiMode = Enumerable.Repeat(DefaultGpiMode, MaxGpis).ToList();
                var gpiInOut = Enumerable.Repeat(false, MaxGpis).ToList();

                foreach (var g in gpis)
                {
                    // Gpio index is base-1
                    int index = g.Number - 1;
                    // GPI numbers outside 1 to MaxGpis are traced and ignored instead of indexing
                    // past the 12-entry lists.
                    if (index >= 0 && index < MaxGpis)
                    {
                        gpiInOut[index] = true;
                        gpiMode[index] = g.Status;
                    }
                    else
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, 
                            "RefreshGpiProperties: Unexpected GPI number {0}", g.Number);
                    }
                }

                // Whole lists are assigned rather than edited in place, so the property setters
                // raise change notifications.
                SelectedActionGpiInOut = gpiInOut;
                SelectedActionGpiMode = gpiMode;

                // Refresh the UI using the most recent live GPI info from the server.
                RefreshSelectedActionGpiLiveState();
            }
        }

        /// <summary>
        /// Refresh Event Action properties based on the currently selected Action.
        /// </summary>
        private void RefreshEventProperties()
        {
            lock (_syncRoot)
            {
                var data = SelectedActionSettings as EventInputActionEventArgs;
                if (data == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0,
                        "RefreshEventProperties: Expected Event input data");
                    return;
                }
                SelectedActionEventUniqueId = data.Message.EventUniqueId;
                // When the message is not an EventModuleInfo the module ID is set to -1 so no
                // value from an earlier action remains.
                var message = data.Message as EventModuleInfo;
                if (message != null)
                    SelectedActionEventModuleUniqueId = message.EventModuleUniqueId;
                else
                    SelectedActionEventModuleUniqueId = -1;
            }
        }

        /// <summary>
        /// Overridden to also initialize the GPI modes used in this derived class.
        /// </summary>
        protected override void ResetSelectedActionGpiProperties()
        {
            base.ResetSelectedActionGpiProperties();

            // The base reset does not cover the modes used by this class; without this the list
            // could be null or shorter than MaxGpis and PendingGpiActionSettings would fail.
            SelectedActionGpiMode = Enumerable.Repeat(DefaultGpiMode, MaxGpis).ToList();
        }

        /// <summary>
        /// Modify arm/oneshot status.
        /// </summary>
        /// <param name="arm"></param>
        /// <param name="oneShot"></param>
        public override void ArmOneShot(bool arm, bool oneShot)
        {
            // With no stored action for the selection there is nothing to re-arm, so no command is
            // sent.
            var data = SelectedActionSettings;
            if (data == null)
                return;

            SelectedActionArmed = arm;
            SelectedActionOneShot = oneShot;

            InputActionEventArgs pendingSettings;
            // The stored trigger is kept and only arm and one-shot change; edits still pending in
            // the UI fields are not sent from here.
            switch (SelectedActionType)
            {
            case InputActionType.Midi:
                {
                    MidiInputActionEventArgs midi = data as MidiInputActionEventArgs;
                    // If the stored action's type differs from the selected type, nothing is sent
                    // rather than sending a mismatched trigger.
                    if (midi == null) return;
                    pendingSettings = new MidiInputActionEventArgs(midi.Message, SelectedActionArmed, SelectedActionOneShot, midi.RespondToAllChannels);
                    break;
                }
            case InputActionType.Gpio:
                {
                    GpioInputActionEventArgs gpi = data as GpioInputActionEventArgs;
                    if (gpi == null) return;
                    pendingSettings = new GpioInputActionEventArgs(gpi.Message, SelectedActionArmed, SelectedActionOneShot);
                    break;
                }
            case InputActionType.Event:
                {
                    EventInputActionEventArgs evt = data as EventInputActionEventArgs;
                    if (evt == null) return;
                    pendingSettings = new EventInputActionEventArgs(evt.Message, SelectedActionArmed, SelectedActionOneShot);
                    break;
                }
            default:
                return;
            }
            _inputActionsList.Send(MakeData(new InputActionCmdDataSet(pendingSettings)));
        }

        #region Implementation of the Assignable Interface
        /// <summary>
        /// Receive list of input Actions from the currently selected cue.
        /// </summary>
        private void ReceiveNewAutomationInfo(object sender, ValueEventArgs e)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Got {0}", e);

            InputActionsListValueEventArgs data = e as InputActionsListValueEventArgs;
            if (data != null)
            {
                // Only the field swap is locked; the UI update below runs outside the lock.
                lock (_syncRoot)
                {
                    _selectedInputActionsList = data;
                }
                // Send on messages must come from the UI thread.
                Action updateAction = () =>
                {
                    SelectedCueId = data.CueUniqueId;
                };
                UpdateUI(updateAction, false);
            }
            else
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Data not InputActionsListValueEventArgs.");
        }

        /// <summary>
        /// Receive live GPO states (asynchronous)
        /// </summary>
        private void ReceiveLiveGpoActions(object sender, ValueEventArgs e)
        {
            // A message of any other type sets this to null, which makes the refresh below reset
            // the live GPI state.
            LatestLiveGpiStates = e as GpoStatesListValueEventArgs;
            RefreshSelectedActionGpiLiveState();
        }
        #endregion Implementation of the Assignable Interface

        /// <summary>
        /// Get latest live GPI values for all ports.
        /// </summary>
        protected override void RefreshSelectedActionGpiLiveState()
        {
            var liveData = LatestLiveGpiStates;
            if (liveData != null && liveData.GpoStates != null && liveData.GpoStates.Count > 0)
            {
                // Only the port whose UID matches the selected action's routing UID is shown; with
                // no selection the UID is -1 and normally nothing matches.
                var value = liveData.GpoStates.FirstOrDefault(data => IsSelectedActionRoutingDestUid(data));
                if (value != null)
                {
                    SetSelectedActionGpiLiveState(value.GpioCollection);
                    return;
                }
            }

            // There is no data, so reset state.
            ResetSelectedActionGpiLiveState();
        }

        public override bool SelectedActionIsConfigured
        {
            get
            {
                // Only None and Unknown count as unconfigured; every other type reports true even
                // before settings are applied.
                switch (SelectedActionType)
                {
                case InputActionType.Unknown:
                case InputActionType.None:
                    return false;
                default:
                    return true;
                }
            }
        }

        private bool IsSelectedActionRoutingDestUid(GpoStatesEventArgs data)
        {
            return (data.GpioPortUid == SelectedActionRoutingDestUid);
        }
    }
}
