namespace PRIRORA.DisplayUtils
{
    using PRIRORA.NetworkTypes.Events;

    /// <summary>
    /// Extension class to contain conversions to displayable names for GpiOutputAction.
    /// </summary>
    public static class EventGpiOutputActionNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="sourceType"/>.
        /// </summary>
        /// <param name="sourceType">The event type to return the name for.</param>
        /// <returns>The label <paramref name="sourceType"/>.</returns>
        public static string FullDisplayName(this GpiOutputAction sourceType)
        {
            // Every output action is shown as its identifier. The method exists so callers can use
            // one naming call for every event enum.
            return sourceType.ToString();
        }
    }
}
