namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// A view Model for presenting information about a list of network adapter connections status. 
    /// </summary>
    public class NetworkAdaptersConnectionStatusAssignerControlViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Indicates that all adapter connection status information has changed.
        /// </summary>
#pragma warning disable CA1003 // Use generic event handler instances
        public event EventHandler<AdaptersConnectionStatusListValueEventArgs> ConnectionStatusListChanged;
#pragma warning restore CA1003 // Use generic event handler instances

        /// <summary>
        /// Handling of display.
        /// </summary>
        /// <param name="args">Values.</param>
        protected override void HandleDisplay(ValueEventArgs args)
        {
            // Any other argument type is ignored here, and the base handling is not called.
            if (args is AdaptersConnectionStatusListValueEventArgs connectionStatusList)
            {
                // A fresh list is built on every display, so the setter's reference check always
                // sees a change and notifies.
                List<ConnectivityLedControlExtendedViewModel> connectionLedViewModelList = new List<ConnectivityLedControlExtendedViewModel>();
                foreach (AdapterConnectionStatusLedValueEventArgs connectionStatus in connectionStatusList.ConnectionStatusList)
                {
                    // Each LED view model is keyed by the adapter identifier, and its colour and
                    // status come from the same entry.
                    ConnectivityLedControlExtendedViewModel connectionLedStatus = new ConnectivityLedControlExtendedViewModel(connectionStatus.AdapterIdentifier);
                    connectionLedStatus.UpdateLedSettings(connectionStatus.MainColour, connectionStatus.LedStatus);
                    connectionLedViewModelList.Add(connectionLedStatus);
                }

                // The list is assigned before the event is raised, so listeners reading
                // ConnectionStatusList get the new list.
                this.ConnectionStatusList = connectionLedViewModelList;
                this.ConnectionStatusListChanged?.Invoke(this, connectionStatusList);
            }
        }

        /// <summary>
        /// Control visibility of LED
        /// </summary>
        private bool ledIsVisible;

        /// <summary>
        /// A list of connectivity Led Control extended view Models.
        /// </summary>
        private List<ConnectivityLedControlExtendedViewModel> connectionStatusList;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdaptersConnectionStatusAssignerControlViewModel"/> class.
        /// </summary>
        /// <param name="showConnectionLed"> flag for displaying connection Led.</param>
        public NetworkAdaptersConnectionStatusAssignerControlViewModel(bool showConnectionLed = true)
        {
            // Until the first display the list stays null; Any then reports false and Count
            // reports zero.
            this.connectionStatusList = null;
            this.LedIsVisible = showConnectionLed;
        }

        /// <summary>
        /// Gets a value indicating whether control visibility of the LED
        /// </summary>
        public bool LedIsVisible
        {
            get
            {
                return this.ledIsVisible;
            }

            private set
            {
                this.ledIsVisible = value;
            }
        }

        /// <summary>
        /// Gets a list of connectivity Led Control extended view Models.
        /// </summary>
        public List<ConnectivityLedControlExtendedViewModel> ConnectionStatusList
        {
            get
            {
                return this.connectionStatusList;
            }

            set
            {
                // Equals on lists compares references, so a list changed in place but passed in
                // again raises no notification.
                if (Equals(value, this.connectionStatusList))
                {
                    return;
                }

                this.connectionStatusList = value;
                this.OnPropertyChanged(nameof(this.ConnectionStatusList));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Collection has any elements.
        /// </summary>
        public bool Any => this.connectionStatusList != null && this.connectionStatusList.Count > 0;

        /// <summary>
        /// Gets a value indicating The Count of the Collection.
        /// </summary>
        public int Count => this.connectionStatusList?.Count ?? 0;
    }
}
