namespace PRIRORA.IONet.AllowedDevices
{
    /// <summary>
    /// A host of devices whose devices the Allowed Devices list may name (e.g. the Dante devices
    /// host, 178); the list asks it the name of the device at a host.
    /// </summary>
    public interface IAllowedDevicesHost
    {
        /// <summary>The name of the device at <paramref name="hostId"/>, or null if it hosts none there.</summary>
        string GetDeviceName(HostID hostId);
    }
}
