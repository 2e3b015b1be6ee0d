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
    }
}
