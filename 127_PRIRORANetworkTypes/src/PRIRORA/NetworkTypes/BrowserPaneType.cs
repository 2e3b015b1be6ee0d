namespace PRIRORA.NetworkTypes
{
    /// <summary>The pane of a file browser that a command is for.</summary>
    public enum BrowserPaneType
    {
        Left,
        Right,
        Navigator,
    }
}
