namespace PRIRORA.NetworkTypes
{
    /// <summary>The pane of a file browser that a command is for.</summary>
    public enum BrowserPaneType
    {
        Left,
        Right,
        Navigator,
        PluginBrowser,
        FileBrowser,
        // The two panes of the patch routing screen (140), whose names key their settings.
        PatchRoutingMain,
        PatchRoutingEdit,
        // The two panes of a browser as the config import/export (037) names them.
        Main = Left,
        Shadow = Right,
        // The two panes of the offline configuration browser (130).
        SystemBrowser = Left,
        UserBrowser = Right,
        // The effects presets' (067) system presets pane.
        Preset = 7,
    }
}
