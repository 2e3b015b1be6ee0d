namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The name of the control that follows the application view display list (003's groups and root view models
    /// build it; 167's time display swapper makes one of its own under this name).
    /// </summary>
    public enum ApplicationViewDisplayControlId
    {
        ApplicationViewDisplayControl,
    }
}
