namespace PRIRORA.DisplayUtils
{
    using PRIRORA.NetworkTypes.Events;

    /// <summary>
    /// Extension class to contain conversions between EventType and displayable names.
    /// </summary>
    public static class EventTypeNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="eventType"/>.
        /// </summary>
        /// <param name="eventType">The event type to return the name for.</param>
        /// <returns>The label <paramref name="eventType"/>.</returns>
        public static string FullDisplayName(this EventType eventType)
        {
            // Only the compound identifiers need spacing. The other event types are shown as their
            // identifier.
            switch (eventType)
            {
                case EventType.AutomationInput:
                    return "Automation Input";
                case EventType.AutomationOutput:
                    return "Automation Output";
                case EventType.ConsoleFunction:
                    return "Console Function";
                case EventType.UserKey:
                    return "User Key";
                default:
                    return eventType.ToString();
            }
        }
    }
}
