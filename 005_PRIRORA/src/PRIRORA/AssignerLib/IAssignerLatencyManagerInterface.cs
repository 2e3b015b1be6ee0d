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
        AlwaysSustainedLow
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
