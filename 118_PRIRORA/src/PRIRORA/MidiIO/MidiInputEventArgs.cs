using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.TalbeVik.InputActionLib;
using MidiCommand = PRIRORA.NetworkTypes.MidiLib.MidiMessage.Command;

namespace PRIRORA.MidiIO
{
    /// <summary>
    ///     Simple class to present neat input event arg for MIDI message data
    /// </summary>
    public sealed class MidiInputEventArgs : InputDataEventArgs
    {
        private readonly MidiMessage m_message;

        /// <summary>
        ///     Initialize this class
        /// </summary>
        /// <param name="message">The message provided with this event</param>
        public MidiInputEventArgs(MidiMessage message)
        {
            // A NoteOn with velocity 0 is turned into a NoteOff on the same channel and note, so
            // consumers only see one form of note release.
            if (message.GetCommand() == MidiCommand.NoteOn && message.GetVelocity() == 0)
            {
                m_message = MidiMessage.BuildNoteOff((int)message.Channel, message.GetNote(), 0);
            }
            else
            {
                m_message = message;
            }
        }

        /// <summary>
        ///     Gets the data that was received, decoded to an meaningful object
        /// </summary>
        public override IInputActionData Data => m_message;
    }
}
