namespace PRIRORA.DisplayUtils
{
    using PRIRORA.NetworkTypes.MidiLib;

    /// <summary>
    /// Extension class to contain conversions between MidiMessage Command types and displayable names.
    /// </summary>
    public static class MidiMessageCommandNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="command"/>.
        /// </summary>
        /// <param name="command">The Midi message command type to return the name for.</param>
        /// <returns>The label <paramref name="command"/>.</returns>
        public static string FullDisplayName(this MidiMessage.Command command)
        {
            // Commands other than these four are shown as their enum identifier.
            switch (command)
            {
                case MidiMessage.Command.NoteOn:
                    return "Note On";
                case MidiMessage.Command.NoteOff:
                    return "Note Off";
                case MidiMessage.Command.ProgramChange:
                    return "Program Change";
                case MidiMessage.Command.ControlChange:
                    return "Control Change";
                default:
                    return command.ToString();
            }
        }
    }
}
