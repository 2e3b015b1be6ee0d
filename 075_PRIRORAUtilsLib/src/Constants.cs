namespace PRIRORA.UtilsLib
{
    /// <summary>Values that several parts share.</summary>
    public static class Constants
    {
        public const int OneMinuteTimerPeriodInMilliseconds = 60 * 1000;

        /// <summary>Counts of things the console has.</summary>
        public static class Sizes
        {
            /// <summary>
            /// The show file quick-load slots (190 ShowFileQuickLoadViewModel, 196's "Showfile Load"
            /// menu), numbered from 1. No file of the tree gives the count; 8 is taken here.
            /// </summary>
            public const int NumQuickLoadShowfiles = 8;
        }
    }
}
