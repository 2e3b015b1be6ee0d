using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.ViewModel.CueAutomation;
using MidiLib = PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.ViewModel.Events
{
    /// <summary>
    /// Viewmodel for a Midi Event Destination Settings. 
    /// </summary>
    public class MidiEventDestinationSettings 
        : EventDestinationSettings, 
        IMidiEventModuleSettings,
        IRoutableEventModuleSettings
    {

        public MidiEventDestinationSettings()
        {
            // The property view models are created before SetToDefault because it calls Reset on
            // them. NoteOctave and NoteName are built on NoteNumber, so NoteNumber must exist
            // first.
            Channel = new MidiChannelPropertyViewModel();
            ProgramNumber = new MidiProgramNumberPropertyViewModel();
            ControlNumber = new MidiControlNumberPropertyViewModel();
            ControlValue = new MidiControlValuePropertyViewModel();
            NoteVelocity = new MidiNoteVelocityPropertyViewModel();
            NoteNumber = new MidiNoteNumberPropertyViewModel();
            NoteOctave = new MidiNoteOctavePropertyViewModel(NoteNumber);
            NoteName = new MidiNoteNamePropertyViewModel(NoteNumber, NoteOctave);

            SetToDefault();
        }

        private Routing.SingleSubjectRoutingViewModel _routing;

        private bool _subjectInitialized;

        /// <summary>
        /// Gets or sets the routing.
        /// </summary>
        /// <value>
        /// The routing.
        /// </value>
        public Routing.SingleSubjectRoutingViewModel Routing
        {
            get => _routing;
            set
            {
                // Order matters here. The first non-null routing on a newly created module is
                // pointed at the most recent addresses before its routing properties are set.
                // After that, _subjectInitialized blocks the step for every later assignment,
                // including ones that follow a null assignment.
                _routing = value;
                if (_routing != null && RequireRouteDestination())
                {
                    SetDestinationOnNewSubject();
                }
                _routing?.SetRoutingProperties(NetworkTypes.AssignerRegularity.SameRegularity,
                    EventRoutingId,
                    ModuleRoutingId);
                // This is set even when the assigned value is null, which still uses up the
                // one-time destination setup.
                _subjectInitialized = true;
            }
        }

        private PRIRORA.Routing.ViewModels.RoutedDomainsQueryViewModel _routedDomainsQueryViewModel;

        /// <summary>
        /// Gets or sets the view model used to perform the routing query.
        /// </summary>
        /// <value>
        /// The view model used to perform the routing query.
        /// </value>
        public PRIRORA.Routing.ViewModels.RoutedDomainsQueryViewModel RoutedDomainsQueryViewModel
        {
            get => _routedDomainsQueryViewModel;
            set
            {
                ((IRoutableEventModuleSettings)this).StopQuery();
                // The previous query is stopped before being replaced so only one query runs. A
                // null value leaves no query running.
                _routedDomainsQueryViewModel = value;
                ((IRoutableEventModuleSettings)this).StartQuery();
            }
        }

        void IRoutableEventModuleSettings.StartQuery()
        {
            _routedDomainsQueryViewModel?.Run(new PRIRORA.Routing.Remote.SubjectCollection(
              new[] { new PRIRORA.Routing.Remote.RoutingSubject(
            NetworkTypes.AssignerRegularity.SameRegularity,  // same regularity for the event and the routing subjects
            EventRoutingId,  // the destination connects to the specified event
            ModuleRoutingId, // on the specified module
            new NetworkTypes.RoutingAssignerArgs.IoRoutingPoint
            {
                RoutingPoint = NetworkTypes.RoutingAssignerArgs.RoutingPoint.EventInput,
                IoStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.Output
            })},
            NetworkTypes.RoutingAssignerArgs.IoStyle.Output, // looking for Event Output style via the assigner regularity block
            PRIRORA.Routing.Remote.SubjectStyle.SubjectIsDomain,
            0,
            false,
            PRIRORA.Routing.Remote.Querying.GroupingMode.ConnectedGroupingMode // all connected routes in one response
            ));
        }

        void IRoutableEventModuleSettings.StopQuery()
        {
            _routedDomainsQueryViewModel?.Stop();
        }

        private MidiChannelPropertyViewModel _channel;

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        public MidiChannelPropertyViewModel Channel
        {
            get => _channel;
            private set => _channel = value;
        }

        private MidiProgramNumberPropertyViewModel _programNumber;

        /// <summary>
        /// Gets the program number.
        /// </summary>
        /// <value>
        /// The program number.
        /// </value>
        public MidiProgramNumberPropertyViewModel ProgramNumber
        {
            get => _programNumber;
            private set => _programNumber = value;
        }

        private MidiControlNumberPropertyViewModel _controlNumber;

        /// <summary>
        /// Gets the control number.
        /// </summary>
        /// <value>
        /// The control number.
        /// </value>
        public MidiControlNumberPropertyViewModel ControlNumber
        {
            get => _controlNumber;
            private set => _controlNumber = value;
        }

        private MidiControlValuePropertyViewModel _controlValue;

        /// <summary>
        /// Gets the control value.
        /// </summary>
        /// <value>
        /// The control value.
        /// </value>
        public MidiControlValuePropertyViewModel ControlValue
        {
            get => _controlValue;
            private set => _controlValue = value;
        }

        private MidiNoteVelocityPropertyViewModel _noteVelocity;

        /// <summary>
        /// Gets the note velocity.
        /// </summary>
        /// <value>
        /// The note velocity.
        /// </value>
        public MidiNoteVelocityPropertyViewModel NoteVelocity
        {
            get => _noteVelocity;
            private set => _noteVelocity = value;
        }

        private MidiNoteOctavePropertyViewModel _noteOctave;

        /// <summary>
        /// Gets the note octave.
        /// </summary>
        /// <value>
        /// The note octave.
        /// </value>
        public MidiNoteOctavePropertyViewModel NoteOctave
        {
            get => _noteOctave;
            private set => _noteOctave = value;
        }


        private MidiNoteNumberPropertyViewModel _noteNumber;

        /// <summary>
        /// Gets the note number.
        /// </summary>
        /// <value>
        /// The note number.
        /// </value>
        public MidiNoteNumberPropertyViewModel NoteNumber
        {
            get => _noteNumber;
            private set => _noteNumber = value;
        }

        private MidiNoteNamePropertyViewModel _noteName;

        /// <summary>
        /// Gets the name of the note.
        /// </summary>
        /// <value>
        /// The name of the note.
        /// </value>
        public MidiNoteNamePropertyViewModel NoteName
        {
            get => _noteName;
            private set => _noteName = value;
        }

        /// <summary>
        /// While this is true, SendSettingsEventArgs returns without committing. This keeps values
        /// loaded from incoming settings from being echoed back as user changes.
        /// </summary>
        private bool _settingPropertiesAfterConstructor;

        /// <summary>
        /// Determines whether a newly assigned routing subject should be routed to the most recent addresses.
        /// </summary>
        private bool RequireRouteDestination()
        {
            // Duplicated and loaded modules keep their existing routes. Only a module created some
            // other way, and only once, gets routes to the most recent addresses.
            return CreationType != ModuleCreationType.Duplicated
                && CreationType != ModuleCreationType.Loaded
                && !_subjectInitialized;
        }

        private MidiLib.MidiMessage.Command _command;

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public MidiLib.MidiMessage.Command Command
        {
            get => _command;
            set
            {
                if (value != _command)
                {
                    _command = value;
                    OnPropertyChanged(nameof(Command));
                }
            }
        }

        private bool _allChannels;

        /// <summary>
        /// Gets or sets a value indicating whether [all channels].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [all channels]; otherwise, <c>false</c>.
        /// </value>
        public bool AllChannels
        {
            get => _allChannels;
            set
            {
                if (value != _allChannels)
                {
                    _allChannels = value;
                    OnPropertyChanged(nameof(AllChannels));
                }
            }
        }

        /// <summary>
        /// ControlNumber, ControlValue and NoteOctave are not reset here.
        /// </summary>
        private void SetToDefault()
        {
            AllChannels = true;
            Command = MidiLib.MidiMessage.Command.NoteOn;

            Channel.Reset();
            NoteNumber.Reset();
            NoteVelocity.Reset();
            ProgramNumber.Reset();
        }

        /// <summary>
        /// Routes the new routing subject to the most recently used addresses.
        /// </summary>
        private void SetDestinationOnNewSubject()
        {
            // Without a router, no routes are made and the subject stays unset.
            if (_routing?.Router == null)
            {
                return;
            }

            _routing.Router.SetSubjects(new PRIRORA.Routing.Remote.SubjectCollection(
                new PRIRORA.Routing.Remote.RoutingSubject(
                    NetworkTypes.AssignerRegularity.SameRegularity,
                    EventRoutingId,
                    ModuleRoutingId,
                    new NetworkTypes.RoutingAssignerArgs.IoRoutingPoint
                    {
                        RoutingPoint = NetworkTypes.RoutingAssignerArgs.RoutingPoint.EventInput,
                        IoStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.Output
                    }),
                NetworkTypes.RoutingAssignerArgs.IoStyle.Output,
                0,
                PRIRORA.Routing.Remote.Querying.GroupingMode.ConnectedGroupingMode));
            // Subjects must be set first so the routes are made for this module's event input.
            _routing.Router.MakeRoutesToMostRecentAddresses();
        }

        /// <summary>
        /// Determines whether the incoming settings is compatible with this settings object's type.
        /// </summary>
        /// <param name="eventArgs">The EventModuleSettingsValueEventArgs provided by the incoming settings object.</param>
        /// <returns></returns>
        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs) 
            => eventArgs is MidiEventDestinationSettingsValueEventArgs;

        /// <summary>
        /// Updates all the appropriate settings properties from the incoming settings object.
        /// </summary>
        /// <param name="eventArgs">The EventModuleSettingsValueEventArgs provided by the incoming settings object.</param>
        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);
            // A missing message or a non-MIDI argument falls back to defaults instead of keeping
            // stale values.
            if (eventArgs is MidiEventDestinationSettingsValueEventArgs dest && dest.Message != null)
            {
                _settingPropertiesAfterConstructor = true;
                try
                {
                    Command = dest.Message.GetCommand();
                    // The message channel is zero-based while the display is one-based. For
                    // example, message channel 0 is shown as 1.
                    Channel.Display((byte)(dest.Message.Channel + 1));

                    // Only the fields used by the command are displayed; the others keep their
                    // previous values.
                    switch (Command)
                    {
                        case MidiLib.MidiMessage.Command.NoteOff:
                            {
                                NoteNumber.Display(dest.Message.GetNote());
                            }
                            break;

                        case MidiLib.MidiMessage.Command.NoteOn:
                            {
                                NoteNumber.Display(dest.Message.GetNote());
                                NoteVelocity.Display(dest.Message.GetVelocity());
                            }
                            break;

                        case MidiLib.MidiMessage.Command.ProgramChange:
                            {
                                // Program numbers are shown one-based: program 0 is displayed as
                                // 1.
                                ProgramNumber.Display((byte)(dest.Message.GetProgram() + 1));
                            }
                            break;

                        case MidiLib.MidiMessage.Command.ControlChange:
                            {
                                ControlNumber.Display(dest.Message.GetControllerNumber());
                                ControlValue.Display(dest.Message.GetControllerValue());
                            }
                            break;
                    }

                    AllChannels = dest.SendToAllChannels;
                }
                finally
                {
                    // The flag is cleared before the comparison so that a needed resend is not
                    // suppressed. Because this runs in finally, it also happens if displaying a
                    // value throws.
                    _settingPropertiesAfterConstructor = false;
                    SendEventArgsIfChangedAfterEnabledOrDestination(dest);
                }
            }
            else
            {
                SetToDefault();
            }
        }

        private void SendSettingsEventArgs(MidiLib.MidiMessage.Command command, int channel, byte noteNumber, byte noteVelocity, byte programNumber, byte controlNumber, byte controlValue, bool sendToAllChannels, bool isEnabled)
        {
            if (_settingPropertiesAfterConstructor)
            {
                return;
            }

            var message = MidiLib.MidiMessage.BuildCommonMessage(command, channel, noteNumber, noteVelocity, programNumber, controlNumber, controlValue);
            // CreationType travels with the settings so the receiver can tell loaded or duplicated
            // modules apart.
            var newSettings = new MidiEventDestinationSettingsValueEventArgs(EventRoutingId, ModuleRoutingId, isEnabled, State, message, sendToAllChannels, CreationType);
            m_settingsCommitter?.CommitEventModuleSettings(newSettings);
        }

        /// <summary>
        /// Sends a settings object with the an updated value after the Command selector changes.
        /// </summary>
        /// <param name="command">The selected MIDI command.</param>
        public void SendNewSettingsFromNewCommand(MidiLib.MidiMessage.Command command)
        {
            // Displayed values are converted back to zero-based for the message. For example,
            // channel 1 becomes 0 and program 1 becomes 0.
            SendSettingsEventArgs(command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value, (byte)(ProgramNumber.Value - 1),
                ControlNumber.Value, ControlValue.Value, AllChannels, IsEnabled);
        }

        /// <summary>
        /// Sends a settings object with the an updated value after the All Channels toggle button changes.
        /// </summary>
        public void SendNewSettingsFromTogglingAllChannels()
        {
            // This sends the inverse of the current AllChannels; the property itself is not
            // changed here.
            SendSettingsEventArgs(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value,
                (byte)(ProgramNumber.Value - 1), ControlNumber.Value, ControlValue.Value, !AllChannels, IsEnabled);
        }

        private void SendNewSettings()
        {
            SendSettingsEventArgs(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value, (byte)(ProgramNumber.Value - 1),
                ControlNumber.Value, ControlValue.Value, AllChannels, IsEnabled);
        }

        /// <summary>
        /// Sends a settings object after an increment-decrement button is pressed.
        /// </summary>
        public void SendNewSettingsAfterIncDecChange()
        {
            SendNewSettings();
        }

        /// <summary>
        /// Sends a new settings event after change to newly created settings
        /// </summary>
        /// <param name="eventArgs">The incoming settings the current values are compared with.</param>
        private void SendEventArgsIfChangedAfterEnabledOrDestination(MidiEventDestinationSettingsValueEventArgs eventArgs)
        {
            // Once a difference is found, the ternaries keep it true and skip later comparisons.
            // The shown values are compared against the incoming message, with one-based displays
            // shifted back to zero-based.
            bool parametersChanged = Command != eventArgs.Message.GetCommand();
            parametersChanged = parametersChanged ? parametersChanged : Channel.Value - 1 != eventArgs.Message.Channel;
            // Only the fields that the command uses are compared, matching what
            // UpdateFromEventArgs displayed.
            switch (Command)
            {
                case MidiLib.MidiMessage.Command.NoteOn:
                {
                    parametersChanged = parametersChanged ? parametersChanged : NoteNumber.Value != eventArgs.Message.GetNote();
                    parametersChanged = parametersChanged ? parametersChanged : NoteVelocity.Value != eventArgs.Message.GetVelocity();
                    break;
                }

                case MidiLib.MidiMessage.Command.NoteOff:
                {
                    parametersChanged = parametersChanged ? parametersChanged : NoteNumber.Value != eventArgs.Message.GetNote();
                    break;
                }

                case MidiLib.MidiMessage.Command.ProgramChange:
                {
                    parametersChanged = parametersChanged ? parametersChanged : ProgramNumber.Value - 1 != eventArgs.Message.GetProgram();
                    break;
                }

                case MidiLib.MidiMessage.Command.ControlChange:
                {
                    parametersChanged = parametersChanged ? parametersChanged : ControlNumber.Value != eventArgs.Message.GetControllerNumber();
                    parametersChanged = parametersChanged ? parametersChanged : ControlValue.Value != eventArgs.Message.GetControllerValue();
                    break;
                }
            }
            parametersChanged = parametersChanged ? parametersChanged : AllChannels != eventArgs.SendToAllChannels;
            // Commits only when the shown state differs from what arrived, so an identical echo
            // causes no extra send.
            if (parametersChanged)
            {
                SendNewSettings();
            }
        }

        /// <summary>
        /// Sends the new settings after the event module disabled property changes.
        /// </summary>
        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            // The flag is inverted: disabled true is sent as enabled false.
            SendSettingsEventArgs(Command, Channel.Value - 1, NoteNumber.Value, NoteVelocity.Value, (byte)(ProgramNumber.Value - 1),
                ControlNumber.Value, ControlValue.Value, AllChannels, !eventModuleDisabled);
        }
    }
}
