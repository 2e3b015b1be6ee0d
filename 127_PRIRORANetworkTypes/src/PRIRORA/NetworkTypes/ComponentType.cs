namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ComponentType
    {
        Main,
        NativeFrontPanel,
        OnAir,
        Setup,
        Hub,
        AxpManager,
        AudioServer,
        FrontPanel,
        FPUI,
        DSP,
        MSP,
        ACP,
        Host,
        Emulator,
        NetworkClient,
        ChannelsClient,
        MeterBridgeClient,
        Commtone,
        Node,
        // Not yet known (038 ConnectivityDiscovery, a new server connection).
        NotSet,
        // The meter data clients, each with its own meter data UDP port (038 MeterDestinations).
        ControlKeyFunction,
        ControlConsoleFunction,
        ApplicationFunctionPanel,
        MeterControlPanel,
        MeterSurface,
        SystemControlPanel,
        ScreenDisplay,
        MeteringPowerTerminal,
        MeteringPowerInterface,
        MeteringPowerIDR,
        MeteringPowerIP,
        MeteringCompact,
        MeteringCompactGeneric,
        MeteringCompactCore,
        MeteringBridge,
        // The control surface program (023): its assigner and its surface lock dialog client. Numbered clear of the
        // values above.
        ControlSurface = 2300,
        // The automation menu program (021): its assigner and its modal dialogue client. Numbered clear of the values
        // above.
        AutomationMenu = 2100,
        // The effects menu program (024): its assigner and its modal dialogue client. Numbered clear of the values above.
        EffectsMenu = 2400,
        // The channel view program (022), its two instances: their assigners, status bars and modal dialogue clients.
        // Numbered clear of the values above.
        BCV = 2200,
        BCV2 = 2201,
    }
}
