namespace PRIRORA.IONet.ViewModels.Remotes
{
    /// <summary>
    /// What a device's configuration is reset to when its reset command runs (the setup menu's engine IO page, 150,
    /// resets a device to its static IP addressing defaults).
    /// </summary>
    public enum ResetConfigurationType
    {
        StaticIpAddressing,
    }
}
