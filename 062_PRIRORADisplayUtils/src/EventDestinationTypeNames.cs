namespace PRIRORA.DisplayUtils
{
    using PRIRORA.NetworkTypes.Events;

    /// <summary>
    /// Extension class to contain conversions between EventDestinationType and displayable names.
    /// </summary>
    public static class EventDestinationTypeNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="destinationType"/>.
        /// </summary>
        /// <param name="destinationType">The Event destination type to return the name for.</param>
        /// <returns>The label <paramref name="destinationType"/>.</returns>
        public static string FullDisplayName(this EventDestinationType destinationType)
        {
            // Members without a case are shown by their enum identifier.
            switch (destinationType)
            {
                case EventDestinationType.GpOutput:
                    return "GP Output";
                case EventDestinationType.MidiOutput:
                    return "MIDI Output";
                case EventDestinationType.AutomationInput:
                    return "Automation Input";
                case EventDestinationType.ConsoleFunction:
                    return "Console Function";
                // Only the abbreviation is shown; it is not expanded.
                case EventDestinationType.Afv:
                    return "AFV";
                case EventDestinationType.FaderFunction:
                    return "Fader Function";
                default:
                    return destinationType.ToString();
            }
        }
    }
}
