namespace PRIRORA.DisplayUtils
{
    using PRIRORA.NetworkTypes.Events;

    /// <summary>
    /// Extension class to contain conversions between GpiInputAction and displayable names.
    /// </summary>
    public static class EventGpiInputActionNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="sourceType"/>.
        /// </summary>
        /// <param name="sourceType">The GPI input action type to return the name for.</param>
        /// <returns>The label <paramref name="sourceType"/>.</returns>
        public static string FullDisplayName(this GpiInputAction sourceType)
        {
            // Only the hyphenated actions need a case. Every other action already reads acceptably
            // as its identifier.
            switch (sourceType)
            {
                case GpiInputAction.LatchOnHold:
                    return "Latch-On-Hold";
                case GpiInputAction.MomentaryOnHold:
                    return "Momentary-On-Hold";
                default:
                    return sourceType.ToString();
            }
        }
    }
}
