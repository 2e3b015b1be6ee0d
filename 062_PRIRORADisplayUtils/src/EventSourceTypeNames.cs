namespace PRIRORA.DisplayUtils
{
    using PRIRORA.NetworkTypes.Events;

    /// <summary>
    /// Extension class to contain conversions between EventSourceType and displayable names.
    /// </summary>
    public static class EventSourceTypeNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="sourceType"/>.
        /// </summary>
        /// <param name="sourceType">The event source type to return the name for.</param>
        /// <returns>The label <paramref name="sourceType"/>.</returns>
        public static string FullDisplayName(this EventSourceType sourceType)
        {
            // Unlisted sources fall back to their identifier, so adding a member never throws
            // here.
            switch (sourceType)
            {
                case EventSourceType.GpInput:
                    return "GP Input";
                case EventSourceType.MidiInput:
                    return "MIDI Input";
                case EventSourceType.AutomationOutput:
                    return "Automation Output";
                case EventSourceType.ConsoleFunction:
                    return "Console Function";
                case EventSourceType.UserKey:
                    return "User Key";
                // Fader open and fader close are separate sources with separate labels.
                case EventSourceType.FaderOpen:
                    return "Fader Open";
                case EventSourceType.FaderClose:
                    return "Fader Close";
                case EventSourceType.PathControls:
                    return "Path Controls";
                case EventSourceType.FaderFunction:
                    return "Fader Function";
                default:
                    return sourceType.ToString();
            }
        }
    }
}
