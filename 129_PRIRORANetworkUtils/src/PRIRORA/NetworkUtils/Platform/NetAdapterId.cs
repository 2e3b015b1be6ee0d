namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// The role a network adapter plays on the console; each detected adapter is mapped onto one.
    /// </summary>
    public enum NetAdapterId
    {
        Lan,
        OcpPrimary,
        OcpSecondary,
        DantePrimary,
        DanteSecondary,
        StudioIntegration,
        // The adapter the TSL UMD listeners (187) bind to.
        Net2
    }
}
