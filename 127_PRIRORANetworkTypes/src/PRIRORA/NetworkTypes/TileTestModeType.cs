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
        // The modes as the tiles' test functions (162) name them: no test; the manual test, where presses light and cycle the LEDs; and the display test (whack a mole), where every LED starts lit and presses turn them off.
        None = Off,
        ManualOnPoll = Test,
        Display = WhackAMole,
        CyclingThrough = Test,
        AllOff = WhackAMole,
    }
}
