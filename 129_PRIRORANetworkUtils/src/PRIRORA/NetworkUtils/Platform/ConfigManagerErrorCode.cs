namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// The Win32_NetworkAdapter ConfigManagerErrorCode values the adapter code acts on.
    /// InvalidOrError stands for a code that could not be read.
    /// </summary>
    public enum ConfigManagerErrorCode
    {
        InvalidOrError = -1,
        NoError = 0,
        Normal = NoError,
        DeviceCannotStart = 10,
        DeviceIsDisabled = 22
    }

    /// <summary>
    /// The Win32_NetworkAdapter Availability value of a working adapter.
    /// </summary>
    public enum DeviceAvailablity
    {
        RunningOrFullPower = 3
    }
}
