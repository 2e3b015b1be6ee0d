/*
 * Keeps one shared view model for the output actions of the selected cue, and translates between
 * network messages and the per-action editing properties. Cue configuration arrives on one
 * assigner control and is cached in selectedActionLatest under a lock. The refresh methods read
 * the selected entry from that cache and fill the MIDI, GPO or event properties according to its
 * runtime type. Edits travel the other way: ApplyCurrentSettings, ArmOneShot and SendFirePoint
 * build command messages from the current properties and send them on the same control. A second
 * control delivers live GPO states for all ports, which are matched to the selected action's
 * routing source.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PRIRORA.ViewModel.CueAutomation
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Singleton: the constructor is private and reached only through Instance, so both assigner
    /// controls are created and registered once.
    /// </summary>
    public sealed class AutomationOutputActionsListViewModel : ActionsListViewModel<OutputActionType>
    {
        /// <summary>
        /// Number of GPO slots per action; passed to the base as its slot count and used as the
        /// bound for every per-slot list built here.
        /// </summary>
        public const int MaxGpos = 12;
        /// <summary>
        /// Mode given to every slot that a received action does not name, and to all slots on
        /// reset.
        /// </summary>
        public const Gpo.State DefaultGpiMode = Gpo.State.GpoIdle;

        /// <summary>
        /// Lazy&lt;T&gt; with its default mode is thread-safe, so concurrent first reads of
        /// Instance still run the constructor once.
        /// </summary>
        private static readonly Lazy<AutomationOutputActionsListViewModel> instanceValue = new Lazy<AutomationOutputActionsListViewModel>(() => new AutomationOutputActionsListViewModel());

        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(AutomationOutputActionsListViewModel));

        /// <summary>
        /// Carries the selected cue's output action lists in, and action, arm and fire-point
        /// commands out.
        /// </summary>
        private readonly AutoEventAssignerControl configAssigner;
        /// <summary>
        /// Carries GPO states for all ports in, and single-GPO test commands out.
        /// </summary>
        private readonly AutoEventAssignerControl liveAssigner;

        /// <summary>
        /// Guards selectedActionLatest. The refresh methods take it again while already holding it,
        /// which C# lock allows on the same thread.
        /// </summary>
        private readonly object selectedActionLatestLock = new object();
        /// <summary>
        /// Latest output action list for the selected cue; null until the first matching message
        /// arrives.
        /// </summary>
        private OutputActionsListValueEventArgs selectedActionLatest;
        private GpiStatesListValueEventArgs latestLiveGpiStates;
        /// <summary>
        /// Backing list for SelectedActionGpoMode, one mode per slot.
        /// </summary>
        private List<Gpo.State> gpoMode;

        private AutomationOutputActionsListViewModel() : base(MaxGpos)
        {
            // Puts the properties at their defaults before any message handler is attached.
            ResetSelectedActionProperties();

            configAssigner = new AutoEventAssignerControl("SelectedCueOutputActions", AssignerRegularity.Regularly);
            configAssigner.DisplayChanged += OnConfigReceived;
            Assigner.TheAssigner.AssignByName(configAssigner, "Selected Cue Output Actions", AssignerRegularity.Regularly, 0, 0, AssignerFunctionLocation.TopLevelGadget);

            liveAssigner = new AutoEventAssignerControl("All Ports GPO States", AssignerRegularity.Regularly);
            liveAssigner.DisplayChanged += OnLiveGpiReceived;
            Assigner.TheAssigner.AssignByName(liveAssigner, "All Ports GPO States", AssignerRegularity.Regularly, 0, 0, AssignerFunctionLocation.TopLevelGadget);
        }

        public static AutomationOutputActionsListViewModel Instance => instanceValue.Value;

        /// <summary>
        /// SelectedActionIndex is one-based with 0 meaning no selection, so action n is looked up
        /// under key n-1; index 3, for example, reads OutputActions[2]. Returns null for no
        /// selection, no cached list or a missing key.
        /// </summary>
        private OutputActionEventArgs SelectedActionSettings
        {
            get
            {
                var actionIndex = SelectedActionIndex;

                if (actionIndex == 0)
                {
                    return null;
                }

                OutputActionsListValueEventArgs saveActionSettings;
                // Only the reference is copied under the lock; the lookup then runs on that
                // snapshot even if a newer list replaces the field meanwhile.
                lock (selectedActionLatestLock)
                {
                    saveActionSettings = selectedActionLatest;
                }

                if (saveActionSettings == null)
                {
                    return null;
                }

                if (!saveActionSettings.OutputActions.TryGetValue(actionIndex - 1, out OutputActionEventArgs actionSettings))
                {
                    return null;
                }

                return actionSettings;
            }
        }

        /// <summary>
        /// The getter falls back to Overlap when nothing is selected or no list has arrived. The
        /// setter changes only the cached list and raises PropertyChanged; nothing reaches the
        /// network until SendFirePoint.
        /// </summary>
        public CueOutputActionFirePoint SelectedActionFirePoint
        {
            get
            {
                var actionIndex = SelectedActionIndex;

                if (actionIndex == 0)
                {
                    return CueOutputActionFirePoint.Overlap;
                }

                OutputActionsListValueEventArgs saveActionSettings;
                lock (selectedActionLatestLock)
                {
                    saveActionSettings = selectedActionLatest;
                }

                if (saveActionSettings == null)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "SelectedActionFirePoint: Selected Cue's action settings were null.");
                    return CueOutputActionFirePoint.Overlap;
                }
                // Fire points are indexed by the same zero-based position as the actions.
                return saveActionSettings.OutputActionFirePoints[actionIndex - 1];
            }
            set
            {
                var actionIndex = SelectedActionIndex;
                if (actionIndex == 0)
                {
                    return;
                }

                lock (selectedActionLatestLock)
                {
                    if (selectedActionLatest != null)
                    {
                        // With no cached list the value is dropped, but PropertyChanged is still
                        // raised, so bindings re-read the getter and get Overlap.
                        selectedActionLatest.OutputActionFirePoints[actionIndex - 1] = value;
                    }
                }

                OnPropertyChanged(nameof(SelectedActionFirePoint));
            }
        }

        /// <summary>
        /// Sends whatever the getter now returns, so the setter must run first. The index is
        /// zero-based; with no selection it is -1 and the fire point is Overlap.
        /// </summary>
        public void SendFirePoint()
        {
            configAssigner.Send(new SetOutputActionFirePointValueEventArgs(SelectedCueId, SelectedActionIndex - 1, SelectedActionFirePoint));
        }

        /// <summary>
        /// Routing source UID of the selected action, taken from RoutingUids at its zero-based
        /// position. Returns -1 for no selection, no cached list or an array too short for that
        /// position.
        /// </summary>
        private int SelectedActionRoutingSourceUid
        {
            get {
                var i = SelectedActionIndex - 1;
                if (i >= 0)
                {
                    var a = selectedActionLatest;
                    if (a != null) {
                        var ids = a.RoutingUids;
                        if (ids.Length > i) {
                            return ids[i];
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Only assigning a new list raises PropertyChanged; changing an element in place does not.
        /// </summary>
        public List<Gpo.State> SelectedActionGpoMode
        {
            get => gpoMode;
            set
            {
                gpoMode = value;
                OnPropertyChanged(nameof(SelectedActionGpoMode));
            }
        }

        /// <summary>
        /// Last live message; it becomes null when the last live value was not a
        /// GpiStatesListValueEventArgs.
        /// </summary>
        public GpiStatesListValueEventArgs LatestLiveGpiStates
        {
            get => latestLiveGpiStates;
            private set { latestLiveGpiStates = value; }
        }

        /// <summary>
        /// Builds the MIDI action from the editing properties. Channel and program are shown
        /// one-based but sent zero-based, so channel 10 becomes 9 and program 1 becomes 0. Note Off
        /// carries no velocity. Any other command is logged and yields null.
        /// </summary>
        private MidiOutputActionEventArgs RefreshMidiOutputActionForSelectedAction()
        {
            var MidiChannelZeroRelative = SelectedActionMidiChannel.Value - 1;
            MidiMessage message;

            switch (SelectedActionMidiCommand)
            {
                case MidiMessage.Command.On:
                    message = MidiMessage.BuildNoteOn(MidiChannelZeroRelative, SelectedActionMidiNoteNumber.Value, SelectedActionMidiNoteVelocity.Value);
                    break;
                case MidiMessage.Command.Off:
                    message = MidiMessage.BuildNoteOff(MidiChannelZeroRelative, SelectedActionMidiNoteNumber.Value);
                    break;
                case MidiMessage.Command.ProgramChange:
                    message = MidiMessage.BuildProgramChange(MidiChannelZeroRelative, (byte)(SelectedActionMidiProgramNumber.Value - 1));
                    break;
                case MidiMessage.Command.Controller:
                    message = MidiMessage.BuildControlChange(MidiChannelZeroRelative, SelectedActionMidiControlNumber.Value, SelectedActionMidiControlValue.Value);
                    break;
                default:
                    trace.TraceEvent(TraceEventType.Error, 0, "MidiSettings: unsupported MIDI command type {0}", SelectedActionMidiCommand);
                    return null;
            }

            return new MidiOutputActionEventArgs(message, SelectedActionArmed, SelectedActionOneShot, SelectedActionAllMidiChannels);
        }

        /// <summary>
        /// Slot i is included only when both its valid and its in/out flags are set, and it is
        /// numbered i+1. Slots 0 and 5 selected, for example, give GPOs 1 and 6 with their modes.
        /// All three per-slot lists need at least MaxGpos entries.
        /// </summary>
        private GpioOutputActionEventArgs RefreshGpioOutputActionForSelectedAction()
        {
            var gpoList = new GpoCollection();

            for (int gpoNumber = 0; gpoNumber < MaxGpos; gpoNumber++)
            {
                if (SelectedActionGpiValid[gpoNumber] && SelectedActionGpiInOut[gpoNumber])
                {
                    gpoList.AddGpo(new Gpo(gpoNumber + 1, SelectedActionGpoMode[gpoNumber]));
                }
            }

            return new GpioOutputActionEventArgs(gpoList, SelectedActionArmed, SelectedActionOneShot);
        }

        /// <summary>
        /// Pairs the event id with the module id; a module id of -1 from RefreshEventProperties
        /// passes through unchanged.
        /// </summary>
        private EventOutputActionEventArgs RefreshEventOutputActionForSelectedAction()
        {
            return new EventOutputActionEventArgs(new EventModuleInfo(SelectedActionEventUniqueId, SelectedActionEventModuleUniqueId), SelectedActionArmed, SelectedActionOneShot);
        }

        /// <summary>
        /// outputNumber is a zero-based slot and is sent as GPO outputNumber+1, addressed by the
        /// selected action's routing UID, which is -1 when nothing is selected.
        /// </summary>
        public void TestGpiOutput(int outputNumber, Gpo.State gpoState)
        {
            liveAssigner.Send(new GpoSetStatesValueEventArgs(SelectedActionRoutingSourceUid, new GpoCollection(new Gpo(outputNumber + 1, gpoState))));
        }

        /// <summary>
        /// Commands address the action by its zero-based position in the selected cue.
        /// </summary>
        private OutputActionCmdEventArgs BuildActionCmdEventArgsForSelectedAction(OutputActionCmdData commandData)
        {
            return new OutputActionCmdEventArgs(SelectedCueId, SelectedActionIndex - 1, commandData);
        }

        /// <summary>
        /// Unknown and None send a delete for the selected action. Midi, Gpo and Event send a set
        /// built from the current editing properties, not from the cache. Any other type sends
        /// nothing.
        /// </summary>
        public override void ApplyCurrentSettings()
        {
            switch (SelectedActionType)
            {
                case OutputActionType.Unknown:
                case OutputActionType.None:
                    configAssigner.Send(BuildActionCmdEventArgsForSelectedAction(new OutputActionCmdDataDelete()));
                    break;
                case OutputActionType.Midi:
                    configAssigner.Send(BuildActionCmdEventArgsForSelectedAction(new OutputActionCmdDataSet(RefreshMidiOutputActionForSelectedAction())));
                    break;
                case OutputActionType.Gpo:
                    configAssigner.Send(BuildActionCmdEventArgsForSelectedAction(new OutputActionCmdDataSet(RefreshGpioOutputActionForSelectedAction())));
                    break;
                case OutputActionType.Event:
                    configAssigner.Send(BuildActionCmdEventArgsForSelectedAction(new OutputActionCmdDataSet(RefreshEventOutputActionForSelectedAction())));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// First picks the applied type from the runtime class of the cached entry, with None when
        /// there is no entry. Then it fills the properties for that type. Armed and OneShot are
        /// copied only when an entry exists.
        /// </summary>
        protected override void RefreshSelectedActionProperties()
        {
            lock (selectedActionLatestLock)
            {
                var actionSettings = SelectedActionSettings;

                if (actionSettings == null)
                {
                    SetAppliedActionType(OutputActionType.None);
                }
                else
                {
                    SelectedActionArmed = actionSettings.Armed;
                    SelectedActionOneShot = actionSettings.OneShot;

                    switch (actionSettings)
                    {
                        case MidiOutputActionEventArgs midiOutputActionEventArgs:
                            SetAppliedActionType(OutputActionType.Midi);
                            break;
                        case GpioOutputActionEventArgs gpioOutputActionEventArgs:
                            SetAppliedActionType(OutputActionType.Gpo);
                            break;
                        case EventOutputActionEventArgs eventOutputActionEventArgs:
                            SetAppliedActionType(OutputActionType.Event);
                            break;
                        default:
                            trace.TraceEvent(TraceEventType.Error, 0, "Unknown Output Action type {0}", actionSettings);
                            SetAppliedActionType(OutputActionType.Unknown);
                            break;
                    }
                }

                // Dispatches on the applied type; None, Unknown and any other value reset all
                // selected-action properties.
                switch (AppliedSelectedActionType)
                {
                    case OutputActionType.Midi:
                        RefreshMidiProperties();
                        break;
                    case OutputActionType.Gpo:
                        RefreshGpioProperties();
                        break;
                    case OutputActionType.Event:
                        RefreshEventProperties();
                        break;
                    default:
                        ResetSelectedActionProperties();
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors RefreshMidiOutputActionForSelectedAction in reverse: channel and program gain 1
        /// for display, so channel 0 shows as 1. Velocity is shown for Note Off too, read from the
        /// message. A non-MIDI entry or unknown command resets only the MIDI properties.
        /// </summary>
        private void RefreshMidiProperties()
        {
            lock (selectedActionLatestLock)
            {
                if (SelectedActionSettings is MidiOutputActionEventArgs actionSettings)
                {
                    SelectedActionAllMidiChannels = actionSettings.SendToAllChannels;

                    SelectedActionMidiCommand = actionSettings.Message.GetCommand();
                    SelectedActionMidiChannel.Display((byte)(actionSettings.Message.Channel + 1));

                    switch (SelectedActionMidiCommand)
                    {
                        case MidiMessage.Command.Off:
                        case MidiMessage.Command.On:
                            SelectedActionMidiNoteNumber.Display(actionSettings.Message.GetNote());
                            SelectedActionMidiNoteVelocity.Display(actionSettings.Message.GetVelocity());
                            break;
                        case MidiMessage.Command.ProgramChange:
                            SelectedActionMidiProgramNumber.Display((byte)(actionSettings.Message.GetProgram() + 1));
                            break;
                        case MidiMessage.Command.Controller:
                            SelectedActionMidiControlNumber.Display(actionSettings.Message.GetControllerNumber());
                            SelectedActionMidiControlValue.Display(actionSettings.Message.GetControllerValue());
                            break;
                        default:
                            trace.TraceEvent(TraceEventType.Error, 0, "RefreshMidiProperties: Unknown MIDI message command.");
                            ResetSelectedActionMidiProperties();
                            break;
                    }
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "RefreshMidiProperties: expected MIDI data.");
                    ResetSelectedActionMidiProperties();
                }
            }
        }

        /// <summary>
        /// Rebuilds both slot lists from scratch, so slots missing from the message go back to
        /// unselected and DefaultGpiMode. GPO number 3, for example, sets selected[2] and
        /// gpoMode[2]. Numbers outside 1..MaxGpos are logged and skipped. Ends by refreshing the
        /// live state for the newly shown action.
        /// </summary>
        private void RefreshGpioProperties()
        {
            lock (selectedActionLatestLock)
            {
                if (SelectedActionSettings is GpioOutputActionEventArgs actionSettings)
                {
                    var gpoList = actionSettings.Message.GpoList;
                    var gpoMode = Enumerable.Repeat(DefaultGpiMode, MaxGpos).ToList();
                    var selected = Enumerable.Repeat(false, MaxGpos).ToList();

                    foreach (var gpo in gpoList)
                    {
                        var gpoIndex = gpo.Number - 1;

                        if (gpoIndex < 0 || gpoIndex >= MaxGpos)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "RefreshGpiProperties: Unexpected GPI number {0}", gpo.Number);
                            continue;
                        }

                        selected[gpoIndex] = true;
                        gpoMode[gpoIndex] = gpo.Status;
                    }

                    SelectedActionGpiInOut = selected;
                    SelectedActionGpoMode = gpoMode;

                    RefreshSelectedActionGpiLiveState();
                }
                else
                {
                    // Unlike the MIDI case, the GPO properties are left as they were on a type
                    // mismatch.
                    trace.TraceEvent(TraceEventType.Error, 0, "RefreshGpiProperties: Expected GPI output data.");
                }
            }
        }

        /// <summary>
        /// Copies the event id. The module id is taken only when the message is an EventModuleInfo,
        /// otherwise -1. A mismatch is logged and leaves the properties unchanged.
        /// </summary>
        private void RefreshEventProperties()
        {
            lock (selectedActionLatestLock)
            {
                if (SelectedActionSettings is EventOutputActionEventArgs actionSettings)
                {
                    SelectedActionEventUniqueId = actionSettings.Message.EventUniqueId;

                    if (actionSettings.Message is EventModuleInfo eventModuleInfo)
                    {
                        SelectedActionEventModuleUniqueId = eventModuleInfo.EventModuleUniqueId;
                    }
                    else
                    {
                        SelectedActionEventModuleUniqueId = -1;
                    }
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "RefreshEventProperties: Expected Event output data");
                }
            }
        }

        /// <summary>
        /// Also returns every slot's mode to DefaultGpiMode, with a fresh list so bindings are
        /// notified.
        /// </summary>
        protected override void ResetSelectedActionGpiProperties()
        {
            base.ResetSelectedActionGpiProperties();

            SelectedActionGpoMode = Enumerable.Repeat(DefaultGpiMode, MaxGpos).ToList();
        }

        /// <summary>
        /// Does nothing without a cached entry. The Armed and OneShot properties are updated before
        /// the type check, so if SelectedActionType differs from the cached entry's runtime type
        /// the properties change but nothing is sent. Otherwise the cached message is kept and
        /// resent with the new flags.
        /// </summary>
        public override void ArmOneShot(bool arm, bool oneShot)
        {
            var actionSettings = SelectedActionSettings;

            if (actionSettings == null)
            {
                return;
            }

            SelectedActionArmed = arm;
            SelectedActionOneShot = oneShot;

            OutputActionEventArgs newActionSettings;

            switch (SelectedActionType)
            {
                case OutputActionType.Midi:
                    if (actionSettings is MidiOutputActionEventArgs midiOutputAction)
                    {
                        newActionSettings = new MidiOutputActionEventArgs(midiOutputAction.Message, SelectedActionArmed, SelectedActionOneShot, midiOutputAction.SendToAllChannels);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case OutputActionType.Gpo:
                    if (actionSettings is GpioOutputActionEventArgs gpioOutputAction)
                    {
                        newActionSettings = new GpioOutputActionEventArgs(gpioOutputAction.Message, SelectedActionArmed, SelectedActionOneShot);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case OutputActionType.Event:
                    if (actionSettings is EventOutputActionEventArgs eventOutputAction)
                    {
                        newActionSettings = new EventOutputActionEventArgs(eventOutputAction.Message, SelectedActionArmed, SelectedActionOneShot);
                    }
                    else
                    {
                        return;
                    }
                    break;
                default:
                    return;
            }

            configAssigner.Send(BuildActionCmdEventArgsForSelectedAction(new OutputActionCmdDataSet(newActionSettings)));
        }

        /// <summary>
        /// A matching payload replaces the cache under the lock, and its cue id is then applied to
        /// SelectedCueId through UpdateUI. Any other payload is logged and the cache keeps its
        /// previous list.
        /// </summary>
        private void OnConfigReceived(object sender, ValueEventArgs e)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Got {0}", e);

            if (e is OutputActionsListValueEventArgs outputActions)
            {
                lock (selectedActionLatestLock)
                {
                    selectedActionLatest = outputActions;
                }

                UpdateUI(() =>
                {
                    SelectedCueId = outputActions.CueUniqueId;
                });
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Data not OutputActionsListValueEventArgs");
            }
        }

        /// <summary>
        /// The as cast yields null for any other payload type, which makes the refresh reset the
        /// live state.
        /// </summary>
        private void OnLiveGpiReceived(object sender, ValueEventArgs e)
        {
            LatestLiveGpiStates = e as GpiStatesListValueEventArgs;
            RefreshSelectedActionGpiLiveState();
        }

        /// <summary>
        /// Shows the GPIO collection of the first port entry whose UID matches the selected
        /// action's routing source. It resets when there is no message, the list is null or empty,
        /// or no entry matches.
        /// </summary>
        protected override void RefreshSelectedActionGpiLiveState()
        {
            var states = LatestLiveGpiStates;

            if (states != null)
            {
                var list = states.GpiStates;

                if (list != null && list.Count > 0)
                {
                    var state = list.FirstOrDefault(s => NetMatchesSelectedAction(s));

                    if (state != null)
                    {
                        SetSelectedActionGpiLiveState(state.GpioCollection);
                        return;
                    }
                }
            }

            ResetSelectedActionGpiLiveState();
        }

        /// <summary>
        /// True for every type except Unknown and None, including Midi, Gpo and Event.
        /// </summary>
        public override bool SelectedActionIsConfigured
        {
            get
            {
                switch (SelectedActionType)
                {
                    case OutputActionType.Unknown:
                    case OutputActionType.None:
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// With no selection the routing UID is -1, so only a port whose UID is -1 would match.
        /// </summary>
        private bool NetMatchesSelectedAction(GpiStatesEventArgs s)
        {
            return s.GpioPortUid == SelectedActionRoutingSourceUid;
        }
    }
}
