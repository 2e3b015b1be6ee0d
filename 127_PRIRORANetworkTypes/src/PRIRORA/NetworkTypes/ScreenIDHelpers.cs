namespace PRIRORA.NetworkTypes
{
    public static class ScreenIDHelpers
    {
        /// <summary>Whether the screen is a small display, on which windows always take the whole screen.</summary>
        public static bool IsSmallDisplay(this ScreenID screenId)
        {
            return screenId == ScreenID.Small;
        }
    }
}
