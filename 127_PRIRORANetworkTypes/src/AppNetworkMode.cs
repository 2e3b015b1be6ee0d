namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Values follow declaration order from 0; adding or reordering members shifts the stored or
    /// sent numbers.
    /// </summary>
    public enum AppNetworkMode
    {
        Local,
        Remote,
        StandAlone,
        AppControlled,
        // The mode in which the front panel's "Connectivity Main" switch takes no input (038).
        Server,
        // The server mode, as the application view controller (003) names it when it picks the KVM
        // command function's regularity (109 does the same with Server).
        AnalogueSwitch = Server,

        // Named by the front panel's control tile and tile configuration (088). Numbered clear of the values above.
        Fusion = 102,
        Network = 103,
        Stage = 104,
        Studio = 105,
        Surface = 106,
    }
}
