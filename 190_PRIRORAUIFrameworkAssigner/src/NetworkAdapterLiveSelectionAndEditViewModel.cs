namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// view model thats provides logic for specific network adapter selection and edit
    /// </summary>
    public class NetworkAdapterLiveSelectionAndEditViewModel : NetworkAdapterSelectionViewModel
    {
        /// <summary>
        /// editable ip address settings of given selected adapter
        /// </summary>
        private IpAddressSettingsListItemViewModel ipAddressSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdapterLiveSelectionAndEditViewModel" /> class.
        /// </summary>
        /// <param name="prefix">Address prefix.</param>
        /// <param name="showConnectionLed"> flag for displaying connection Led.</param>
        public NetworkAdapterLiveSelectionAndEditViewModel(string prefix, bool showConnectionLed = true)
            : base(prefix, showConnectionLed)
        {
        }

        /// <summary>
        /// Gets the editable ip address settings of given selected adapter.
        /// </summary>
        public IpAddressSettingsListItemViewModel EditableIpAddressSettings
        {
            get
            {
                return this.ipAddressSettings;
            }
        }

        /// <summary>
        /// Initialise Network Adapter Selection.
        /// </summary>
        /// <param name="ipAddressSettings">The resulting ip address setting's.</param>
        /// <param name="ledStatus">Determines the led connection status colour to show.</param>
        public new void InitNetworkAdapterSelection(IpAddressSettingsListItemViewModel ipAddressSettings, ConnectivityLedControlExtendedViewModel ledStatus)
        {
            base.InitNetworkAdapterSelection(ipAddressSettings, ledStatus);

            // Runs after the base call, so the base fields are up to date even when this edit
            // reference is unchanged.
            if (ipAddressSettings == this.ipAddressSettings)
            {
                return;
            }

            // The same object is kept by reference, so edits made through
            // EditableIpAddressSettings act on the caller's item.
            this.ipAddressSettings = ipAddressSettings;
            this.OnPropertyChanged(nameof(this.EditableIpAddressSettings));
        }
    }
}
