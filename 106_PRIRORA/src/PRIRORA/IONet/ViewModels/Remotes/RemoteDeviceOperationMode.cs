namespace PRIRORA.IONet.ViewModels.Remotes
{
    /// <summary>
    /// The mode a remote device operates in (the setup menu's remote device actions, 150, check it for power over
    /// Ethernet compatibility).
    /// </summary>
    public enum RemoteDeviceOperationMode
    {
        PowerOverEthernet,
    }
}
