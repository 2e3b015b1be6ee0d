namespace PRIRORA.DisplayUtils
{
    using NetworkTypes;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Extension class to contain conversions between display names and PathMainSoloFeedPoint as appropriate.
    /// </summary>
    public static class SoloFeedNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="soloFeedPoint"/>.
        /// </summary>
        /// <param name="soloFeedPoint">The SoloBusSettings.SoloFeedPoint points to return the name for.</param>
        /// <returns>The label <paramref name="soloFeedPoint"/>.</returns>
        public static string FullDisplayName(this PathMainSoloFeedPoint soloFeedPoint)
        {
            // The full name comes from ToDescription(), not from a switch. Renaming a member does
            // not change its label, but changing its description does.
            return soloFeedPoint.ToDescription();
        }

        /// <summary>
        /// Method to return the 4 letter short name of the <paramref name="soloFeedPoint"/>.
        /// </summary>
        /// <param name="soloFeedPoint">The SoloBusSettings.SoloFeedPoint points to return the name for.</param>
        /// <returns>The label <paramref name="soloFeedPoint"/>.</returns>
        public static string FourCharDisplayName(this PathMainSoloFeedPoint soloFeedPoint)
        {
            // This output must fit a four-character display. Default is shortened to "Dflt" to
            // fit; the other listed names already do.
            switch (soloFeedPoint)
            {
                case PathMainSoloFeedPoint.None:
                    return "None";
                case PathMainSoloFeedPoint.Pre:
                    return "Pre";
                case PathMainSoloFeedPoint.Post:
                    return "Post";
                case PathMainSoloFeedPoint.Default:
                    return "Dflt";
                default:
                    // Unlisted members are cut to their first four characters. Two members that
                    // share a prefix would then show the same text.
                    return StringHelperFunctions.Truncate(soloFeedPoint.ToString(), 4);
            }
        }

        /// <summary>
        /// Method to return the 2 letter short name of the <paramref name="soloFeedPoint"/>.
        /// </summary>
        /// <param name="soloFeedPoint">The SoloBusSettings.SoloFeedPoint points to return the name for.</param>
        /// <returns>The label <paramref name="soloFeedPoint"/>.</returns>
        public static string TwoCharDisplayName(this PathMainSoloFeedPoint soloFeedPoint)
        {
            // None is shown as "NF" rather than a prefix of its name.
            switch (soloFeedPoint)
            {
                case PathMainSoloFeedPoint.None:
                    return "NF";
                case PathMainSoloFeedPoint.Pre:
                    return "Pr";
                case PathMainSoloFeedPoint.Post:
                    return "Po";
                case PathMainSoloFeedPoint.Default:
                    return "Df";
                default:
                    // Unlisted members are cut to two characters, so different members can
                    // collide.
                    return StringHelperFunctions.Truncate(soloFeedPoint.ToString(), 2);
            }
        }

        /// <summary>
        /// Method to return the full name of the <paramref name="soloBusToFeed"/>.
        /// </summary>
        /// <param name="soloBusToFeed">The SoloBusSettings.SoloBusToFeed points to return the name for.</param>
        /// <returns>The label <paramref name="soloBusToFeed"/>.</returns>
        public static string FullDisplayName(this SoloBusToFeed soloBusToFeed)
        {
            // The label comes from the enum's description, as for the feed point.
            return soloBusToFeed.ToDescription();
        }
    }
}
