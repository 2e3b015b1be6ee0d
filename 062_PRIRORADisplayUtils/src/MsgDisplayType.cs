namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// UnSet is the zero default, so an uninitialised value reads as no type chosen.
    /// </summary>
    public enum MsgDisplayType
    {
        /// <summary>
        /// This is the value held when no display type has been chosen.
        /// </summary>
        UnSet,
        /// <summary>
        /// As the name suggests
        /// </summary>
        Default,
        /// <summary>
        /// Currently Orange
        /// </summary>
        Warning,
        /// <summary>
        /// Currently Red
        /// </summary>
        Error,
        /// <summary>
        /// Doesn't auto-hide
        /// </summary>
        Persistent,
        /// <summary>
        /// Mustn't be released
        /// </summary>
        Debug,
        /// <summary>
        /// Mustn't be relased, red
        /// </summary>
        DebugError
    }
}
