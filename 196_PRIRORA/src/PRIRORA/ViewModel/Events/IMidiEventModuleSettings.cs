/*
 * Describes MIDI event settings as one property view model each for channel, program number,
 * control number and value, and note velocity, octave, number and name. It also has an
 * all-channels flag and the MIDI command. New settings are sent when the command changes, when
 * all-channels is toggled, or after one of the properties is incremented or decremented.
 */
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.ViewModel.Events
{
    public interface IMidiEventModuleSettings
    {
        MidiChannelPropertyViewModel Channel { get; }
        MidiProgramNumberPropertyViewModel ProgramNumber { get; }
        MidiControlNumberPropertyViewModel ControlNumber { get; }
        MidiControlValuePropertyViewModel ControlValue { get; }
        MidiNoteVelocityPropertyViewModel NoteVelocity { get; }
        MidiNoteOctavePropertyViewModel NoteOctave { get; }
        MidiNoteNumberPropertyViewModel NoteNumber { get; }
        MidiNoteNamePropertyViewModel NoteName { get; }

        bool AllChannels { get; }
        MidiMessage.Command Command { get; }

        void SendNewSettingsFromNewCommand(MidiMessage.Command command);
        void SendNewSettingsFromTogglingAllChannels();
        void SendNewSettingsAfterIncDecChange();
    }
}
