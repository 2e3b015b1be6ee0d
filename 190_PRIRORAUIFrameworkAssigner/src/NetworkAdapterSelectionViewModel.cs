namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.Windows.Input;

    using AttachedCommandBehavior;

    using PRIRORA.AssignerLib;
    using PRIRORA.Severity;

    /// <summary>
    /// view model thats provides logic for network adapter selection
    /// </summary>
    public class NetworkAdapterSelectionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// define the log area for this class.
        /// </summary>
        private static readonly SeverityTraceSource Info = new SeverityTraceSource("NetworkAdapterSelectionViewModel");

        /// <summary>
        /// short name of the adapter e.g. Eth1
        /// an adapter which is associated with provided IP Address
        /// </summary>
        private string shortAdapterName;

        /// <summary>
        /// Ip Address of the adapter
        /// </summary>
        private string ipAddress;

        /// <summary>
        /// submask Address of the adapter
        /// </summary>
        private string subnetMaskAddress;

        /// <summary>
        /// assigned ip Address of the given adapter is Gateway Address
        /// </summary>
        private string gatewayAddress;

        private bool ipAddressValid;

        private bool subnetMaskAddressValid;

        private bool gatewayAddressValid;

        /// <summary>
        /// determines whether system restart is required
        /// </summary>
        private bool restartRequired;

        /// <summary>
        /// Prefix for control.
        /// </summary>
        private readonly string prefix;

        /// <summary>
        /// connectivity led status building properly derived control status information
        /// </summary>
        private ConnectivityLedControlExtendedViewModel ledStatus;

        /// <summary>
        /// remembering un-wrapped ip address settings, derivative content for connectivity led status
        /// </summary>
        private IpAddressSettingsViewModel ipSetting;

        /// <summary>
        /// derivative content for connectivity led status
        /// </summary>
        private ConnectivityLedControlExtendedViewModel ledStatusTmp;

        /// <summary>
        /// command for assigning new IP Address to the selected network adapter
        /// </summary>
        private readonly ICommand assignAdapterCommand;


        /// <summary>
        /// define the adapter name
        /// </summary>
        private readonly ValueDisplayStringViewModel selectedAdapterName;

        /// <summary>
        /// root value subnet extender
        /// </summary>
        private readonly SubnetValidationInfoViewModel subnetValidationInfo;

        /// <summary>
        /// is connectivity Led visibility required.
        /// </summary>
        private readonly bool ledIsVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdapterSelectionViewModel" /> class.
        /// define selectedAdapterName
        /// </summary>
        /// <param name="prefix">Address prefix.</param>
        /// <param name="showConnectionLed"> flag for displaying connection Led.</param>
        public NetworkAdapterSelectionViewModel(string prefix, bool showConnectionLed = true)
        {
            // A dot is appended here, so a prefix "Net" scopes the children as
            // "Net.SelectedAdapterName" and "Net.SubnetValidationInfo".
            this.prefix = prefix + ".";

            // The children are created inside the AddChildren call, so the readonly fields are set
            // and registered in one step.
            this.AddChildren(new ViewModel[]
            {
                this.selectedAdapterName = new ValueDisplayStringViewModel(),
                this.subnetValidationInfo = new SubnetValidationInfoViewModel()
            });

            this.RestartRequired = false;

            this.ledIsVisible = showConnectionLed;

            // sets default values
            this.shortAdapterName = string.Empty;
            this.ipAddress = IPAddress.Any.ToString();
            this.subnetMaskAddress = IPAddress.Any.ToString();
            this.gatewayAddress = IPAddress.Any.ToString();
            this.ledStatus = new ConnectivityLedControlExtendedViewModel();

            this.assignAdapterCommand = new SimpleCommand { ExecuteDelegate = this.DoSelectAdapter };
            // Any edit to the name text raises SelectedAdapterChanged, including the edit made by
            // DoSelectAdapter.
            this.selectedAdapterName.InputTextChanged += this.SelectedAdapterTextChanged;
        }

        /// <summary>
        /// Event Handler to notify changes in the selected adapter.
        /// </summary>
#pragma warning disable CA1003 // Use generic event handler instances
        public event EventHandler<string> SelectedAdapterChanged;
#pragma warning restore CA1003 // Use generic event handler instances

        /// <summary>
        /// Gets the assign adapter command.
        /// </summary>
        public ICommand AssignAdapterCommand
        {
            get
            {
                return this.assignAdapterCommand;
            }
        }


        /// <summary>
        /// Gets the selected adapter name.
        /// </summary>
        public ValueDisplayStringViewModel SelectedAdapterName
        {
            get
            {
                return this.selectedAdapterName;
            }
        }

        /// <summary>
        /// Gets the subnet validation info.
        /// </summary>
        public SubnetValidationInfoViewModel SubnetValidationInfo
        {
            get
            {
                return this.subnetValidationInfo;
            }
        }

        /// <summary>
        /// Gets the short name of the adapter.
        /// </summary>
        public string ShortAdapterName
        {
            get
            {
                return this.shortAdapterName;
            }
        }

        /// <summary>
        /// Gets the IP address.
        /// </summary>
        public string IpAddress
        {
            get
            {
                return this.ipAddress;
            }
        }

        /// <summary>
        /// Gets the Subnet Mask Address.
        /// </summary>
        public string SubnetMaskAddress
        {
            get
            {
                return this.subnetMaskAddress;
            }
        }

        /// <summary>
        /// Gets the gateway Address.
        /// </summary>
        public string GatewayAddress
        {
            get
            {
                return this.gatewayAddress;
            }
        }

        /// <summary>
        /// Gets a value indicating whether IP Address is valid or not.
        /// </summary>
        public bool IpAddressValid
        {
            get
            {
                return this.ipAddressValid;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Subnet Mask Address is valid or not.
        /// </summary>
        public bool SubnetMaskAddressValid
        {
            get
            {
                return this.subnetMaskAddressValid;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Gateway Address is valid or not.
        /// </summary>
        public bool GatewayAddressValid
        {
            get
            {
                return this.gatewayAddressValid;
            }
        }

        /// <summary>
        /// Gets a value indicating whether system restart is required
        /// </summary>
        public bool RestartRequired
        {
            get
            {
                return this.restartRequired;
            }

            private set
            {
                if (value == this.restartRequired)
                {
                    return;
                }

                this.restartRequired = value;
                this.OnPropertyChanged(nameof(this.RestartRequired));
            }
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
        }

        /// <summary>
        /// Gets connectivity led status building properly derived control status information
        /// </summary>
        public ConnectivityLedControlExtendedViewModel LedStatus
        {
            get
            {
                return this.ledStatus;
            }
        }

        /// <summary>
        /// handling of selected adapter text changed action
        /// </summary>
        /// <param name="sender">control containing the adapter name</param>
        /// <param name="e">event arguments associated with event</param>
        private void SelectedAdapterTextChanged(object sender, EventArgs e)
        {
            if (sender is ValueDisplayStringViewModel textQuery)
            {
                var name = textQuery.InputText;

                // The raw input text is forwarded as it stands; empty or null text is passed on
                // too.
                this.SelectedAdapterChanged?.Invoke(this, name);
            }
        }

        /// <summary>
        /// Initialise Network Adapter Selection.
        /// </summary>
        /// <param name="ipAddressSettings">The resulting ip address settings.</param>
        /// <param name="ledStatus">Determines the led connection status colour to show.</param>
        public void InitNetworkAdapterSelection(IpAddressSettingsListItemViewModel ipAddressSettings, ConnectivityLedControlExtendedViewModel ledStatus)
        {
            // Equals compares the remembered item with the new one; when they match, no field
            // changes and no notification fires.
            if (!Equals(this.ipSetting, ipAddressSettings))
            {
                this.ipSetting = ipAddressSettings;
                // The ipAddressSettings argument must not be null when it differs from the
                // remembered value, or this line throws.
                this.ipAddress = ipAddressSettings.IpAddress;
                this.subnetMaskAddress = ipAddressSettings.SubnetMask;
                this.gatewayAddress = ipAddressSettings.GatewayAddress;
                this.shortAdapterName = ipAddressSettings.AdapterControlPanelName;
                this.ipAddressValid = ipAddressSettings.IpAddressValid;
                this.subnetMaskAddressValid = ipAddressSettings.NetmaskValid;
                this.gatewayAddressValid = ipAddressSettings.GatewayAddressValid;
                // Every field is copied before any notification, so each listener sees the full
                // new set of values.
                this.OnPropertyChanged(nameof(this.IpAddress));
                this.OnPropertyChanged(nameof(this.SubnetMaskAddress));
                this.OnPropertyChanged(nameof(this.GatewayAddress));
                this.OnPropertyChanged(nameof(this.ShortAdapterName));
                this.OnPropertyChanged(nameof(this.IpAddressValid));
                this.OnPropertyChanged(nameof(this.SubnetMaskAddressValid));
                this.OnPropertyChanged(nameof(this.GatewayAddressValid));
            }

            // The LED view model is compared and stored apart from the settings, so one can change
            // without the other.
            if (!Equals(this.ledStatusTmp, ledStatus))
            {
                this.ledStatusTmp = ledStatus;
                this.ledStatus = ledStatus;
                this.OnPropertyChanged(nameof(this.LedStatus));
            }
        }

        /// <summary>
        /// handling of selection of selecting specific adapter
        /// </summary>
        /// <param name="o">name to set</param>
        public void DoSelectAdapter(object o)
        {
            // Command parameters that are not strings become null here and are ignored.
            var name = o as string;

            // if no name, ignore
            if (name == null)
            {
                return;
            }

            // if name matches current selection, then ignore
            if (string.Equals(this.SelectedAdapterName.InputText, name))
            {
                return;
            }

            // setting new name
            this.SelectedAdapterName.InputText = name;

            // restart required
            Info.TraceEvent(TraceEventType.Warning, 0, "Adapter selection has changed, please restart the application");
            // Once set, RestartRequired never goes back to false in this class; later picks only
            // log the warning again.
            this.RestartRequired = true;
        }

        /// <summary>
        /// Loads the assigner control in scope.
        /// </summary>
        /// <param name="assignerScope">The assigner scope.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is disposed right after the controls are built.
            using (AssignerScope prefixedScope = assignerScope.Extend(this.prefix))
            {
                prefixedScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.SelectedAdapterName, nameof(this.SelectedAdapterName) },
                    { this.SubnetValidationInfo, nameof(this.SubnetValidationInfo) },
                });
            }
        }
    }
}
