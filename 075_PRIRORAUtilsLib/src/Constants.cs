namespace PRIRORA.UtilsLib
{
    /// <summary>Values that several parts share.</summary>
    public static class Constants
    {
        public const int OneMinuteTimerPeriodInMilliseconds = 60 * 1000;
    }
}
