namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     A throttler for repeated log lines: each call counts as one occurrence and says whether it is to be
    ///     suppressed. (MeterDataReceiver's invalidation watchdog holds its HotThrottler through it.)
    /// </summary>
    public interface IThrottles
    {
        bool ShouldThrottle();
    }
}
