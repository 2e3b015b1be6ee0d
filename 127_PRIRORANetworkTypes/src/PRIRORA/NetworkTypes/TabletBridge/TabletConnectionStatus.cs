namespace PRIRORA.NetworkTypes.TabletBridge
{
    /// <summary>
    /// The state of a tablet controller's connection as the tablet reports it (196's tablet connections
    /// menu): its configuration sent, never connected, held by another console, or timed out.
    /// </summary>
    public enum TabletConnectionStatus
    {
        NeverConnected,
        ConfigSent,
        SomeoneElsesTablet,
        TimedOut,
    }
}
