namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;

    /// <summary>
    /// A view Model for presenting information about all network adapter ip settings. 
    /// </summary>
    public class NetworkAdaptersSettingAssignerControlViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Define the log area for this class.
        /// </summary>
        private static readonly SeverityTraceSource Info = new SeverityTraceSource("NetworkAdaptersSettingAssignerControlViewModel", SourceLevels.Information);

        /// <summary>
        /// Gets or sets a list of ip address settings about network adapters.
        /// </summary>
        private List<IpAddressSettingsListItemViewModel> adapterList;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdaptersSettingAssignerControlViewModel"/> class.
        /// </summary>
        public NetworkAdaptersSettingAssignerControlViewModel()
        {
            // Starts as an empty list, not null, so the setter's SequenceEqual on the old list
            // does not throw.
            this.adapterList = new List<IpAddressSettingsListItemViewModel>();
        }

        /// <summary>
        /// Event property changed.
        /// </summary>
#pragma warning disable CA1003 // Use generic event handler instances
        public event EventHandler<IpSettingsListValueEventArgs> AdapterListChanged;
#pragma warning restore CA1003 // Use generic event handler instances

        /// <summary>
        /// Gets or sets a list of ip address settings about network adapters.
        /// </summary>
        public List<IpAddressSettingsListItemViewModel> AdapterList
        {
            get
            {
                return this.adapterList;
            }

            set
            {
                // SequenceEqual compares the items, not the list reference; an equal list keeps
                // the old instance and raises no notification. A null value throws here.
                if (this.adapterList.SequenceEqual(value))
                {
                    return;
                }

                this.adapterList = value;
                this.OnPropertyChanged(nameof(this.AdapterList));
            }
        }

        /// <summary>
        /// Handling of display.
        /// </summary>
        /// <param name="args">Values.</param>
        protected override void HandleDisplay(ValueEventArgs args)
        {
            if (args is IpSettingsListValueEventArgs adapterSettingsList)
            {
                List<IpAddressSettingsListItemViewModel> adapterListLocal = new List<IpAddressSettingsListItemViewModel>();
                foreach (IpSettingsValueEventArgs adapterSetting in adapterSettingsList.IpSettingsList)
                {
                    // Each item gets the event assigner control, so edits made on it can be sent
                    // from the item.
                    IpAddressSettingsListItemViewModel adapterViewModel = new IpAddressSettingsListItemViewModel(this.EventAssignerControl);
                    adapterViewModel.IpAddressSettingsInit(adapterSetting);
                    adapterListLocal.Add(adapterViewModel);
                }

                // The list is set before AdapterListChanged is raised; the event still fires when
                // the setter found equal items and kept the old list.
                this.AdapterList = adapterListLocal;
                this.AdapterListChanged?.Invoke(this, adapterSettingsList);
            }
            else
            {
                // A null argument would fail when GetType is called while this warning is being
                // formatted.
                Info.TraceEvent(TraceEventType.Warning, 0, $"{nameof(this.HandleDisplay)} invoked with {args.GetType()} argument instead of {nameof(IpSettingsListValueEventArgs)}");
            }            
        }

        /// <summary>
        /// Gets a value indicating whether the Collection has any elements.
        /// </summary>
        public bool Any => this.adapterList != null && this.adapterList.Count > 0;

        /// <summary>
        /// Gets a value indicating The Count of the Collection.
        /// </summary>
        public int Count => this.adapterList?.Count ?? 0;
    }
}
