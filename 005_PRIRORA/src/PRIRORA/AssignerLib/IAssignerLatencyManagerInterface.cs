namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Controls how the assigner trades latency; sustained modes keep latency low either after
    /// changes or at all times.
    /// </summary>
    public enum AssignerLatencyMode
    {
        Normal,
        SustainedLowWhenThingsChange,
        AlwaysSustainedLow,
        // The front panel's (025) assigner latency mode on a console. Numbered clear of the values above.
        FullBlockModeEnabled = 3,
        // The channel view's (022) assigner latency mode on a console. Numbered clear of the values above.
        CachedNotPowerAssigners = 4
    }

    public interface IAssignerLatencyManager
    {
        /// <summary>
        /// The requester name identifies who asked for low latency.
        /// </summary>
        void LowLatency(string requester);

        void Show(string preamble);

        void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);

        AssignerLatencyMode GetAssignerLatencyMode();
    }
}
