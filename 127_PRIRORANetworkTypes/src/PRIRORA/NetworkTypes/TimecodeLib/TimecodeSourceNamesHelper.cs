namespace PRIRORA.NetworkTypes.TimecodeLib
{
    public static class TimecodeSourceNamesHelper
    {
        /// <summary>
        /// True when the source is one source (not NotSet, not several together) that is among the valid ones.
        /// </summary>
        public static bool ValidSourceToSet(TimecodeSourceNames source, TimecodeSourceNames validSources)
        {
            int bits = (int)source;
            return bits != 0 && (bits & (bits - 1)) == 0 && (validSources & source) == source;
        }
    }
}
