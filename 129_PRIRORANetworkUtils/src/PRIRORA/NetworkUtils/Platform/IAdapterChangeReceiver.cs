using System;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Told by the SettingsChangeWatcher the adapter's current hardware and IP settings.
    /// </summary>
    public interface IAdapterChangeReceiver
    {
        void HardwareSettingsChanged(HwSettings newHwSettings);

        void IpSettingsChanged(IpSettings newIpSettings);
    }

    public class HwSettingsChangeEventArgs : EventArgs
    {
        public HwSettings NewHwSettings { get; set; }
    }

    public class IpSettingsChangeEventArgs : EventArgs
    {
        public IpSettings NewIpSettings { get; set; }
    }
}
