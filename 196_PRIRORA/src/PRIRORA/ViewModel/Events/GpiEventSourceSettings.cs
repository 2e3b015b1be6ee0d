/*
 * Three view-model classes hold the settings of GPI, MIDI and path-control event sources, and keep
 * those settings in step with settings value event args. Each class's UpdateFromEventArgs copies
 * an incoming args object into change-notifying properties. Its SendNewSettings... methods build a
 * fresh args object from the current values, with one value replaced, and pass it to
 * m_settingsCommitter; they do not set the local properties themselves. The GPI and MIDI classes
 * also expose a routing view model and a routed-domains query whose subject is the module's
 * external-IO source point. The path-control class gets its path name through a static table of
 * assigner controls shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.Utils;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.ViewModel.Events
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Settings for a GPI input event source: the input action, an inverted flag, routing and a
    /// routed-domains query, all keyed by the event and module routing ids from the base class.
    /// </summary>
    public class GpiEventSourceSettings : EventSourceSettings, IGpiEventModuleSettings<GpiInputAction>, IGpiEventModuleSettings, IRoutableEventModuleSettings
    {
        private SingleSubjectRoutingViewModel m_routing;

        public SingleSubjectRoutingViewModel Routing
        {
            get
            {
                return m_routing;
            }
            // The routing ids are read when the value is assigned, so EventRoutingId and
            // ModuleRoutingId should be set before Routing; assigning null stores it without any
            // further call.
            set
            {
                m_routing = value;

                if (null != m_routing)
                {
                    m_routing.SetRoutingProperties(AssignerRegularity.Audio, EventRoutingId, ModuleRoutingId);
                }
            }
        }

        private RoutedDomainsQueryViewModel m_routedDomainQueryViewModel;

        public RoutedDomainsQueryViewModel RoutedDomainsQueryViewModel
        {
            get => m_routedDomainQueryViewModel;
            // The old query is stopped before the field changes so it does not keep running once
            // replaced; assigning the same instance stops and restarts it, and assigning null only
            // stops the old one.
            set
            {
                (this as IRoutableEventModuleSettings).StopQuery();
                m_routedDomainQueryViewModel = value;
                (this as IRoutableEventModuleSettings).StartQuery();
            }
        }

        /// <summary>
        /// Runs the query over one subject: audio regularity, this module's routing ids, and the
        /// external-IO source point; with no query view model nothing happens.
        /// </summary>
        void IRoutableEventModuleSettings.StartQuery()
        {
            m_routedDomainQueryViewModel?.Run(new SubjectCollection(new[] { new RoutingSubject(AssignerRegularity.Audio, EventRoutingId, ModuleRoutingId,
                new IoRoutingPoint()
                {
                    IoStyle = IoStyle.ExternalIo,
                    RoutingPoint = RoutingPoint.Source
                }) }));
        }

        void IRoutableEventModuleSettings.StopQuery()
        {
            m_routedDomainQueryViewModel?.Stop();
        }

        public GpiEventSourceSettings()
            : base()
        {
        }

        private GpiInputAction m_action;
        private bool m_inverted;

        public GpiInputAction Action
        {
            get { return m_action; }
            set
            {
                // The equality guard raises PropertyChanged only on a real change, so repeated
                // updates with the same value stay silent.
                if (value != m_action)
                {
                    m_action = value;
                    OnPropertyChanged("Action");
                }
            }
        }

        public bool Inverted
        {
            get { return m_inverted; }
            set
            {
                if (value != m_inverted)
                {
                    m_inverted = value;
                    OnPropertyChanged("Inverted");
                }
            }
        }

        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            // The is test also accepts any subclass of the GPI value args.
            return eventArgs is GpiEventSourceSettingsValueEventArgs;
        }

        /// <summary>
        /// The base fields are applied first; args of any other type update only those base fields
        /// and leave Action and Inverted as they were.
        /// </summary>
        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);

#pragma warning disable IDE0019 // Use pattern matching
            var valueEventArgs = eventArgs as GpiEventSourceSettingsValueEventArgs;
#pragma warning restore IDE0019 // Use pattern matching
            if (null != valueEventArgs)
            {
                this.Action = valueEventArgs.Action;
                this.Inverted = valueEventArgs.Inverted;
            }
        }

        /// <summary>
        /// Only the action differs from the current values, and Action itself is not changed here;
        /// if m_settingsCommitter is null, nothing is sent.
        /// </summary>
        public void SendNewSettingsFromNewAction(GpiInputAction newAction)
        {
            // Build a new settings-event args with the new submission of the action
            var newValues = new GpiEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                    IsEnabled, State, newAction, Inverted, SourceStatusIsIgnored,
                    SourceIsEventTally);

            m_settingsCommitter?.CommitEventModuleSettings(newValues);
        }

        /// <summary>
        /// Only the inverted flag differs from the current values; the local Inverted property
        /// keeps its value.
        /// </summary>
        public void SendNewSettingsFromOptions(bool newInverted)
        {
            // Build a new settings-event args with the new inverted setting
            var newValues = new GpiEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                    IsEnabled, State, Action, newInverted, SourceStatusIsIgnored,
                    SourceIsEventTally);

            m_settingsCommitter?.CommitEventModuleSettings(newValues);
        }

        /// <summary>
        /// Same as the other senders, with the ignore-source-status flag replaced by the argument.
        /// </summary>
        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            var newValues = new GpiEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                                    IsEnabled, State, Action, Inverted, eventIgnoresSourceStatus,
                                    SourceIsEventTally);

            m_settingsCommitter?.CommitEventModuleSettings(newValues);
        }

        /// <summary>
        /// The enabled flag is the negation of the argument, so passing true for disabled sends
        /// IsEnabled false.
        /// </summary>
        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            var newValues = new GpiEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                                    !eventModuleDisabled, State, Action, Inverted, SourceStatusIsIgnored,
                                    SourceIsEventTally);

            m_settingsCommitter?.CommitEventModuleSettings(newValues);
        }
    }

    /// <summary>
    /// Settings for a MIDI event source: one MIDI message split across per-field property view
    /// models, plus the all-channels and pulse-fire flags, routing and a routed-domains query.
    /// </summary>
    public class MidiEventSourceSettings : EventSourceSettings, IMidiEventModuleSettings, IRoutableEventModuleSettings
    {
        private SingleSubjectRoutingViewModel m_routing;

        public SingleSubjectRoutingViewModel Routing
        {
            get
            {
                return m_routing;
            }
            // On the first assignment, default routes are made before the routing properties are
            // set. m_routingInitialized is set even when value is null, so a null first assignment
            // means later assignments never make default routes.
            set
            {
                m_routing = value;

                if (null != m_routing)
                {
                    if (ShouldMakeDefaultRoutes())
                    {
                        MakeDefaultRoutes();
                    }

                    m_routing.SetRoutingProperties(AssignerRegularity.Audio, EventRoutingId, ModuleRoutingId);
                }

                m_routingInitialized = true;
            }
        }

        private RoutedDomainsQueryViewModel m_routedDomainQueryViewModel;

        public RoutedDomainsQueryViewModel RoutedDomainsQueryViewModel
        {
            get => m_routedDomainQueryViewModel;
            // The old query is stopped before replacement and the new one started after it, the
            // same as in the GPI settings.
            set
            {
                (this as IRoutableEventModuleSettings).StopQuery();
                m_routedDomainQueryViewModel = value;
                (this as IRoutableEventModuleSettings).StartQuery();
            }
        }

        /// <summary>
        /// Queries the same single subject that MakeDefaultRoutes routes: audio regularity, this
        /// module's ids, external-IO source.
        /// </summary>
        void IRoutableEventModuleSettings.StartQuery()
        {
            m_routedDomainQueryViewModel?.Run(new SubjectCollection(new[] { new RoutingSubject(AssignerRegularity.Audio, EventRoutingId, ModuleRoutingId,
                new IoRoutingPoint()
                {
                    IoStyle = IoStyle.ExternalIo,
                    RoutingPoint = RoutingPoint.Source
                }) }));
        }

        void IRoutableEventModuleSettings.StopQuery()
        {
            m_routedDomainQueryViewModel?.Stop();
        }

        /// <summary>
        /// Default routes are wanted only for modules not created through the API or by assignment
        /// to an assigner module, and only before the first Routing assignment.
        /// </summary>
        private bool ShouldMakeDefaultRoutes()
        {
            return (CreationType != ModuleCreationType.Api)
                && (CreationType != ModuleCreationType.AssignedToAssignerModule)
                && (!m_routingInitialized);
        }

        private bool m_routingInitialized;
        /// <summary>
        /// While true, SendNewSettings returns without committing, so values being applied from
        /// incoming args are not sent back one by one.
        /// </summary>
        private bool m_updatingFromEventArgs;

        /// <summary>
        /// NoteNumber must exist before NoteOctave and NoteName because both take it as a shared
        /// instance; SetToDefaults runs last because it resets view models created above.
        /// </summary>
        public MidiEventSourceSettings() : base()
        {
            Channel = new MidiChannelPropertyViewModel();
            ProgramNumber = new MidiProgramNumberPropertyViewModel();
            ControlNumber = new MidiControlNumberPropertyViewModel();
            ControlValue = new MidiControlValuePropertyViewModel();
            NoteVelocity = new MidiNoteVelocityPropertyViewModel();
            NoteNumber = new MidiNoteNumberPropertyViewModel();

            // Note octave property shares number property
            NoteOctave = new MidiNoteOctavePropertyViewModel(NoteNumber);

            // Note name property shares both
            NoteName = new MidiNoteNamePropertyViewModel(NoteNumber, NoteOctave);

            SetToDefaults();
        }

        public MidiChannelPropertyViewModel Channel { get; private set; }
        public MidiProgramNumberPropertyViewModel ProgramNumber { get; private set; }
        public MidiControlNumberPropertyViewModel ControlNumber { get; private set; }
        public MidiControlValuePropertyViewModel ControlValue { get; private set; }
        public MidiNoteVelocityPropertyViewModel NoteVelocity { get; private set; }

        // Note octave property shares number property
        public MidiNoteOctavePropertyViewModel NoteOctave { get; private set; }

        public MidiNoteNumberPropertyViewModel NoteNumber { get; private set; }

        // Note name property shares both
        public MidiNoteNamePropertyViewModel NoteName { get; private set; }

        private MidiMessage.Command m_command;
        private bool m_allChannels;

        /// <summary>
        /// Command decides which message fields are displayed in UpdateFromEventArgs and which are
        /// compared in SendSettingsIfChanged.
        /// </summary>
        public MidiMessage.Command Command
        {
            get { return m_command; }
            set
            {
                if (value != m_command)
                {
                    m_command = value;
                    OnPropertyChanged("Command");
                }
            }
        }

        public bool AllChannels
        {
            get { return m_allChannels; }
            set
            {
                if (value != m_allChannels)
                {
                    m_allChannels = value;
                    OnPropertyChanged("AllChannels");
                }
            }
        }

        bool m_pulseFire;

        public bool PulseFire
        {
            get { return m_pulseFire; }
            set
            {
                if (value != m_pulseFire)
                {
                    m_pulseFire = value;
                    OnPropertyChanged("PulseFire");
                }
            }
        }

        /// <summary>
        /// Defaults are note-on on all channels with pulse fire. Only channel, note number,
        /// velocity and program number are reset; control number, control value, octave and name
        /// view models are left as built.
        /// </summary>
        private void SetToDefaults()
        {
            AllChannels = true;
            PulseFire = true;

            // Preset MIDI event to a note-on event
            Command = MidiMessage.Command.NoteOn;

            Channel.Reset();

            NoteNumber.Reset();

            NoteVelocity.Reset();

            ProgramNumber.Reset();
        }

        /// <summary>
        /// Does nothing until a router is available. It gives the router the module's external-IO
        /// source subject and then routes it to the most recently used addresses.
        /// </summary>
        private void MakeDefaultRoutes()
        {
            if (null == m_routing?.Router) return;

            m_routing.Router.SetSubjects(new SubjectCollection(new RoutingSubject(AssignerRegularity.Audio, EventRoutingId, ModuleRoutingId,
                new IoRoutingPoint()
                {
                    IoStyle = IoStyle.ExternalIo,
                    RoutingPoint = RoutingPoint.Source
                })));

            m_routing.Router.MakeRoutesToMostRecentAddresses();
        }

        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            return eventArgs is MidiEventSourceSettingsValueEventArgs;
        }

        /// <summary>
        /// Args of another type, or MIDI args without a message, reset the defaults and return
        /// without sending anything back.
        /// </summary>
        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);

#pragma warning disable IDE0019 // Use pattern matching
            var valueEventArgs = eventArgs as MidiEventSourceSettingsValueEventArgs;
#pragma warning restore IDE0019 // Use pattern matching
            if ((null == valueEventArgs) || (null == valueEventArgs.Message))
            {
                SetToDefaults();
                return;
            }

            m_updatingFromEventArgs = true;

            try
            {
                Command = valueEventArgs.Message.GetCommand();
                // The message channel is 0-based and the view model shows it 1-based: message
                // channel 9 displays as 10.
                Channel.Display((byte)(valueEventArgs.Message.Channel + 1));

                // Commands outside these four update only Command and Channel.
                switch (Command)
                {
                    case MidiMessage.Command.NoteOff:
                        NoteNumber.Display(valueEventArgs.Message.GetNote());
                        break;

                    case MidiMessage.Command.NoteOn:
                        NoteNumber.Display(valueEventArgs.Message.GetNote());
                        NoteVelocity.Display(valueEventArgs.Message.GetVelocity());
                        break;

                    case MidiMessage.Command.ProgramChange:
                        // Program numbers are also shown 1-based: message program 0 displays as 1.
                        ProgramNumber.Display((byte)(valueEventArgs.Message.GetProgram() + 1));
                        break;

                    case MidiMessage.Command.ControllerChange:
                        ControlNumber.Display(valueEventArgs.Message.GetControllerNumber());
                        ControlValue.Display(valueEventArgs.Message.GetControllerValue());
                        break;
                }

                // The flags are copied after the message fields; the ignore-source-status flag is
                // applied here but is not part of the later change check.
                AllChannels = valueEventArgs.RespondToAllChannels;
                PulseFire = valueEventArgs.PulseFire;
                SourceStatusIsIgnored = valueEventArgs.SourceStatusIsIgnored;
            }
            finally
            {
                // The flag is cleared first because SendNewSettings returns early while it is set.
                // This finally block also runs if applying the values threw, so the comparison
                // still happens.
                m_updatingFromEventArgs = false;
                SendSettingsIfChanged(valueEventArgs);
            }
        }

        /// <summary>
        /// Takes the channel and program 0-based, as the message stores them. BuildCommonMessage
        /// receives every field regardless of command and is left to pick the ones it needs.
        /// </summary>
        private void SendNewSettings(MidiMessage.Command command, int channel, byte noteNumber, byte noteVelocity, byte programNumber,
                        byte controllerNumber, byte controllerValue, bool allChannels,
                        bool pulseFire,
                        bool eventEnabled, bool sourceStatusIgnored, bool switchFollowsEventTally)
        {
            if (m_updatingFromEventArgs) return;

            // Build the MIDI message of the command the user selected
            var newMessage = MidiMessage.BuildCommonMessage(command, channel, noteNumber, noteVelocity,
                programNumber, controllerNumber, controllerValue);

            // Build a new settings-event args with the new MIDI message submission
            var newValues = new MidiEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                    eventEnabled, State, newMessage, allChannels, pulseFire, sourceStatusIgnored,
                    switchFollowsEventTally);

            m_settingsCommitter?.CommitEventModuleSettings(newValues);
        }

        /// <summary>
        /// The callers convert display values back to message values: a displayed channel 10
        /// becomes 9 and a displayed program 1 becomes 0.
        /// </summary>
        public void SendNewSettingsFromNewCommand(MidiMessage.Command command)
        {
            SendNewSettings(command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value,
                            (byte)(this.ProgramNumber.Value - 1),
                            this.ControlNumber.Value, this.ControlValue.Value,
                            AllChannels, PulseFire,
                            IsEnabled,
                            SourceStatusIsIgnored, SourceIsEventTally);
        }

        /// <summary>
        /// Sends the negation of AllChannels; the property itself is left unchanged.
        /// </summary>
        public void SendNewSettingsFromTogglingAllChannels()
        {
            SendNewSettings(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value,
                            (byte)(this.ProgramNumber.Value - 1), this.ControlNumber.Value, this.ControlValue.Value,
                            !AllChannels, PulseFire,
                            IsEnabled,
                            SourceStatusIsIgnored, SourceIsEventTally);
        }

        /// <summary>
        /// Sends the negation of PulseFire; the local value is left unchanged.
        /// </summary>
        public void SendNewSettingsFromTogglingPulseFire()
        {
            SendNewSettings(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value,
                            (byte)(this.ProgramNumber.Value - 1), this.ControlNumber.Value, this.ControlValue.Value,
                            AllChannels, !PulseFire,
                            IsEnabled,
                            SourceStatusIsIgnored, SourceIsEventTally);
        }

        /// <summary>
        /// Resends every current value unchanged; SendSettingsIfChanged and
        /// SendNewSettingsAfterIncDecChange use it.
        /// </summary>
        private void SendCurrentSettings()
        {
            SendNewSettings(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value,
                            (byte)(this.ProgramNumber.Value - 1), this.ControlNumber.Value, this.ControlValue.Value,
                            AllChannels, PulseFire,
                            IsEnabled,
                            SourceStatusIsIgnored, SourceIsEventTally);
        }

        /// <summary>
        /// Public entry that commits whatever the property view models currently hold after their
        /// values have been stepped.
        /// </summary>
        public void SendNewSettingsAfterIncDecChange()
        {
            SendCurrentSettings();
        }

        /// <summary>
        /// Called only after the args and their message have passed the null check. A difference
        /// means a view model's Value did not end up equal to the value given to Display, and the
        /// view-model values are then committed.
        /// </summary>
        private void SendSettingsIfChanged(MidiEventSourceSettingsValueEventArgs eventArgs)
        {
            // Determine whether the new command differs from current values
            bool hasChanges = (Command != eventArgs.Message.GetCommand());
            // The 1-based display value is converted before comparison: Channel.Value 10 against
            // message channel 9 is no change.
            hasChanges |= (Channel.Value - 1 != eventArgs.Message.Channel);
            // Only the fields used by the current command are compared, so a stale controller
            // value under a note-on command does not count.
            switch (Command)
            {
                case MidiMessage.Command.NoteOn:
                    hasChanges |= (NoteNumber.Value != eventArgs.Message.GetNote());
                    hasChanges |= (NoteVelocity.Value != eventArgs.Message.GetVelocity());
                    break;

                case MidiMessage.Command.NoteOff:
                    hasChanges |= (NoteNumber.Value != eventArgs.Message.GetNote());
                    break;

                case MidiMessage.Command.ProgramChange:
                    // The program is compared 0-based: ProgramNumber.Value 1 matches message
                    // program 0.
                    hasChanges |= (ProgramNumber.Value - 1 != eventArgs.Message.GetProgram());
                    break;

                case MidiMessage.Command.ControllerChange:
                    hasChanges |= (ControlNumber.Value != eventArgs.Message.GetControllerNumber());
                    hasChanges |= (ControlValue.Value != eventArgs.Message.GetControllerValue());
                    break;
            }

            // The ignore-source-status flag is not compared, so a difference there alone triggers
            // no send.
            hasChanges |= (AllChannels != eventArgs.RespondToAllChannels);
            hasChanges |= (PulseFire != eventArgs.PulseFire);

            if (hasChanges)
            {
                SendCurrentSettings();
            }
        }

        /// <summary>
        /// Current message values, with the ignore-source-status flag replaced by the argument.
        /// </summary>
        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            SendNewSettings(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value,
                            (byte)(this.ProgramNumber.Value - 1), this.ControlNumber.Value, this.ControlValue.Value,
                            AllChannels, PulseFire,
                            IsEnabled, eventIgnoresSourceStatus, SourceIsEventTally);
        }

        /// <summary>
        /// The enabled flag is the negation of the argument: disabled true sends eventEnabled
        /// false.
        /// </summary>
        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            SendNewSettings(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value,
                            (byte)(this.ProgramNumber.Value - 1),
                            this.ControlNumber.Value, this.ControlValue.Value,
                            AllChannels, PulseFire,
                            !eventModuleDisabled, SourceStatusIsIgnored, SourceIsEventTally);
        }
    }

    /// <summary>
    /// Settings for a path-control event source: the user key action, the path assignment
    /// (regularity, regular number, path control index) and a path name resolved through the
    /// assigner.
    /// </summary>
    public class PathControlEventSourceSettings : EventSourceSettings
    {
        /// <summary>
        /// Static, so all instances share one assigner control per control id; entries are added on
        /// demand and never removed here.
        /// </summary>
        private static readonly Dictionary<ControlId, EventAssignerControl> s_pathNameControls = new Dictionary<ControlId, EventAssignerControl>();

        public PathControlEventSourceSettings()
            : base()
        {
        }

        private string m_pathName;
        private AssignerRegularity m_regularity;
        private int m_regular;
        private int m_controlIndex;
        /// <summary>
        /// Ensures each instance subscribes to DisplayChanged only once, however often the
        /// assignment is reworked.
        /// </summary>
        private bool m_handlerEnabled;
        private UserKeyAction m_action;

        public UserKeyAction Action
        {
            get { return m_action; }
            set
            {
                if (value != m_action)
                {
                    m_action = value;
                    OnPropertyChanged("Action");
                }
            }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
            // A change re-resolves the path name, because the name depends on regularity and
            // regular number.
            private set
            {
                if (m_regularity != value)
                {
                    m_regularity = value;
                    OnPropertyChanged("Regularity");
                    AssignPathNameControl();
                }
            }
        }

        public int Regular
        {
            get
            {
                return m_regular;
            }
            // Like Regularity, a change clears and re-resolves the path name.
            private set
            {
                if (m_regular != value)
                {
                    m_regular = value;
                    OnPropertyChanged("Regular");
                    AssignPathNameControl();
                }
            }
        }

        public int PathControlIndex
        {
            get
            {
                return m_controlIndex;
            }
            private set
            {
                if (m_controlIndex != value)
                {
                    m_controlIndex = value;
                    OnPropertyChanged("PathControlIndex");
                }
            }
        }

        public string PathName
        {
            get { return m_pathName; }
            // When the stored name is null, every assignment notifies, even another null;
            // otherwise Equals decides whether it changed.
            set
            {
                if (null == m_pathName || !(m_pathName.Equals(value)))
                {
                    m_pathName = value;
                    OnPropertyChanged("PathName");
                }
            }
        }

        /// <summary>
        /// The name is cleared first, so it stays empty unless the assigner reports a display. The
        /// shared control for this module's routing ids is fetched or created, and its display
        /// changes are subscribed to once.
        /// </summary>
        private void AssignPathNameControl()
        {
            PathName = string.Empty;

            var controlId = new ControlId("PathControlSourcePathName", 
                                            AssignerRegularity.Audio, 
                                            EventRoutingId, 
                                            ModuleRoutingId);

            if (!s_pathNameControls.ContainsKey(controlId))
            {
                s_pathNameControls[controlId] = new EventAssignerControl(controlId);
            }

            if (!m_handlerEnabled)
            {
                s_pathNameControls[controlId].DisplayChanged += OnPathNameDisplayChanged;
                m_handlerEnabled = true;
            }

            // A label is requested only for a real regularity and a positive regular number. In
            // UpdateFromEventArgs, Regularity is set before Regular, so a change from None with
            // Regular still 0 only clears the name, and the next Regular change does the
            // assignment.
            if ((m_regularity != AssignerRegularity.None) && (m_regular > 0))
            {
                var locatorName = new FunctionId("PathLabel", m_regularity, m_regular);

                Assigner.TheAssigner.AssignById(
                    controlId, AssignerControlLocation.PanelSettings,
                    locatorName, AssignerFunctionLocation.EventAssignerModule);

                // Refreshing the display raises DisplayChanged, which reaches
                // OnPathNameDisplayChanged and sets PathName.
                s_pathNameControls[controlId].RefreshDisplay();
            }
        }

        private void OnPathNameDisplayChanged(object sender, ValueEventArgs e)
        {
            // Only name display args carry a name; other display changes leave PathName alone.
            if (e is NameDisplayValueEventArgs eventArgs)
            {
                PathName = eventArgs.LongName;
            }
        }

        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            return eventArgs is PathControlEventSourceSettingsValueEventArgs;
        }

        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);

            // Args of another type update only the base fields.
            if (!(eventArgs is PathControlEventSourceSettingsValueEventArgs valueEventArgs)) return;

            // Only the first path assignment is used; an empty list gives the unassigned constant
            // instead of throwing in First.
            var pathZone = valueEventArgs.PathControlAssignments.DefaultIfEmpty(EventsConstants.PathControlUnassigned).First();

            // Setting these properties can start AssignPathNameControl, so the path name is
            // re-resolved as part of the update.
            Regularity = pathZone.Regularity;
            Regular = pathZone.Regular;
            PathControlIndex = pathZone.PathControlIndex;
            Action = valueEventArgs.Action;
        }

        /// <summary>
        /// Unlike the GPI and MIDI classes, these senders pass SwitchFollowsEventTally as the last
        /// value.
        /// </summary>
        public void SendNewSettingsFromNewAction(UserKeyAction newAction)
        {
            SendNewSettings(newAction, IsEnabled,
                SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            SendNewSettings(Action, IsEnabled,
                eventIgnoresSourceStatus, SwitchFollowsEventTally);
        }

        /// <summary>
        /// Only the switch-follows-tally flag is replaced; the action, enabled state and ignore
        /// flag keep their current values.
        /// </summary>
        public override void SendNewSettingsAfterSwitchFollowsEventTallyChanged(bool switchFollowsEventTally)
        {
            SendNewSettings(Action, IsEnabled,
                SourceStatusIsIgnored, switchFollowsEventTally);
        }

        /// <summary>
        /// Enabled is the negation of the argument.
        /// </summary>
        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            SendNewSettings(Action, !eventModuleDisabled,
                SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        private void SendNewSettings(UserKeyAction newAction, bool isEnabled,
                                                    bool statusIsIgnored, bool switchFollowsTally)
        {
            // Always exactly one assignment, built from the current properties; this matches
            // UpdateFromEventArgs, which reads only the first.
            var newMode = new List<PathControlPathAssignment>()
            {
                new PathControlPathAssignment()
                {
                    Regularity = this.Regularity,
                    Regular = this.Regular,
                    PathControlIndex = this.PathControlIndex
                }
            };

            // Build a new settings-event args with the current path assignment
            var newValues = new PathControlEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                    isEnabled, State, newMode, newAction,
                    statusIsIgnored,
                    switchFollowsTally);

            m_settingsCommitter?.CommitEventModuleSettings(newValues);
        }
    }
}
