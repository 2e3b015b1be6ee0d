namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Rules about the automation sections.
    /// </summary>
    public static class AutoSectionHelper
    {
        /// <summary>
        /// True for the sections that automation recall can be protected from: the ones the path
        /// recall protect indicator (196) shows, each as its "(section)RecallProtected" flag.
        /// </summary>
        public static bool AutomationRecallProtectable(AutoSection section)
        {
            switch (section)
            {
                case AutoSection.Fader:
                case AutoSection.Fader2:
                case AutoSection.Input:
                case AutoSection.PathMute:
                case AutoSection.Panning:
                case AutoSection.Dynamics1:
                case AutoSection.Dynamics2:
                case AutoSection.Delay:
                case AutoSection.EQ:
                case AutoSection.Filter:
                case AutoSection.AllPassFilter:
                case AutoSection.Compressor:
                case AutoSection.Gate:
                    return true;
                default:
                    return false;
            }
        }
    }
}
