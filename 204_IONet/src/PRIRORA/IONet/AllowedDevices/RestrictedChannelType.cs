namespace PRIRORA.IONet.AllowedDevices
{
    /// <summary>
    /// The kinds of a device's channels that the Allowed Devices list restricts; a channel of any
    /// other kind is not restricted (<see cref="Undefined"/>, also called <see cref="None"/>).
    /// </summary>
    public enum RestrictedChannelType
    {
        Undefined,
        Audio,
        AES,
        GPI,
        None = Undefined,
    }
}
