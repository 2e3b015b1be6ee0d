namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Life cycle of an adapter configuration.
    /// </summary>
    public enum InitState
    {
        NotDetected,
        DetectedAndInitialising,
        InitialisedOk,
        InitialisationFailed
    }
}
