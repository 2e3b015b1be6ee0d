namespace PRIRORA.DisplayUtils
{
    using NetworkTypes;

    /// <summary>
    /// Extension class to contain conversions between SyncSource and displayable names.
    /// </summary>
    public static class SyncSourceNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="syncSource"/>.
        /// </summary>
        /// <param name="syncSource">The sync source to return the name for.</param>
        /// <returns>The label <paramref name="syncSource"/>.</returns>
        public static string FullDisplayName(this SyncSource syncSource)
        {
            // Labels are kept short for narrow displays; e.g. Wordclock is shown as "Word".
            switch (syncSource)
            {
                case SyncSource.Int:
                    return "Int";
                case SyncSource.Wordclock:
                    return "Word";
                case SyncSource.AES:
                    return "AES";
                case SyncSource.PAL:
                    return "PAL";
                case SyncSource.NTSC:
                    return "NTSC";
                case SyncSource.MADI:
                    return "MADI";
                case SyncSource.BlackBurst:
                    return "Black Burst";
                default:
                    // Sources without a case are shown by their enum identifier.
                    return syncSource.ToString();
            }
        }
    }
}
