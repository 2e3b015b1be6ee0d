using System.Windows.Controls;

namespace PRIRORA.IONet.Views
{
    /// <summary>
    /// A remote device's settings (the setup menu's physical devices page, 150): one tab for each group of settings
    /// that its items give, the device's configuration being its data context.
    /// </summary>
    public class RemoteSettingsView : TabControl
    {
    }
}
