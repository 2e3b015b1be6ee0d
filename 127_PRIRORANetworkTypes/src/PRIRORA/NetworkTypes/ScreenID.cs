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
        // The screen of the USM4 shell view (157 disables the main menu's console items while it is current).
        Usm4ShellView,
        // No screen (003, 093).
        None = NotDefined,
        // Not locked to any screen: the main menu button (157) reads a channel view lock of Screen0 as none.
        Screen0 = NotDefined,
    }
}
