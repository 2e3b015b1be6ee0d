namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ScreenID
    {
        NotDefined,
        Internal1,
        Internal2,
        Main,
        Small,
        External,
        Tool,
        Procedure,
        // The optional left preview screen (093).
        PreviewLeft,
        // No screen (003, 093).
        None = NotDefined,
    }
}
