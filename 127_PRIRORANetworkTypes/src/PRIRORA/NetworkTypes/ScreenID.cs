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
        // The console's second internal screen, on the right (003's application view controller
        // places the applications on Internal1, Internal3 and External).
        Internal3,
        // A fifth screen; an app window (003) that does not find it reports that only as information.
        Five,
        // No screen (003, 093).
        None = NotDefined,
        // Not locked to any screen: the main menu button (157) reads a channel view lock of Screen0 as none.
        Screen0 = NotDefined,
        // Other names 003 gives the same screens: no screen (ScreenNone, Unknown); the first screen,
        // where an app window starts (One); the two screens the user key selection can point at,
        // bound to its left and right switches (AppView, UserKeyScreen).
        ScreenNone = NotDefined,
        Unknown = NotDefined,
        One = Internal1,
        AppView = Internal1,
        UserKeyScreen = Internal3,
        // Named by the graphics assigner (092).
        PlatformCountdownClock = 12,
        PlatformLedSignShort,
        Invalid = NotDefined,
        // The broadcast tile manager (193): the mini screen of a TS300 console.
        Mini = Small,
        // The console screens whose application view drives the status bar's time display (167), numbered on from
        // the last value above.
        Console = 14,
        ConsoleMedium = 15,
        ConsoleSmall = 16,
        // The screen of the broadcast console's second channel view (the setup menu's surface page, 151, lists that
        // channel view as restartable where the console has the screen).
        Broadcast = 17,
            // The home screen that the channel view and user key screen options need (151's channel view options).
        HomeScreen = 17,
}
}
