using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    /// <summary>
    /// Contains the desired configuration and reported connection status.
    /// </summary>
    public class NetworkAdapterConfiguration
    {
        private readonly IpAddressSettingsListItemViewModel ipSettings;
        private readonly ConnectivityLedControlExtendedViewModel connectionStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdapterConfiguration"/> class.
        /// </summary>
        /// <param name="ipSettings">The configured IP settings.</param>
        /// <param name="connectionStatus">The reported connection state.</param>
        public NetworkAdapterConfiguration(IpAddressSettingsListItemViewModel ipSettings, ConnectivityLedControlExtendedViewModel connectionStatus)
        {
            // Neither argument is checked, so a null passed in is returned unchanged by its
            // property.
            this.ipSettings = ipSettings;
            this.connectionStatus = connectionStatus;
        }

        /// <summary>
        /// Gets the configured IP settings.
        /// </summary>
        public IpAddressSettingsListItemViewModel IpSettings => ipSettings;

        /// <summary>
        /// Gets the reported connection state.
        /// </summary>
        public ConnectivityLedControlExtendedViewModel ConnectionStatus => connectionStatus;
    }
}
