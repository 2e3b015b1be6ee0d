namespace PRIRORA.NetworkTypes
{
    /// <summary>The test mode of the control surface tiles; declared here because part 041 names it.</summary>
    public enum TileTestModeType
    {
        Off,
        Test,
        Soak,
        WhackAMole,
        DebugRenderTestModeNone = Off,
    }
}
