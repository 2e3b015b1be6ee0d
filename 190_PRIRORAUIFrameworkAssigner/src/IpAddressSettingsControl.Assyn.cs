/*
 * View model for editing an adapter's IPv4 settings: address mode, IP address, subnet mask and
 * gateway. Values arriving through HandleDisplay are kept in LastReceivedArgs as the baseline.
 * Each edit re-validates its field, and CheckForChangedSettings then compares all fields and the
 * mode against that baseline to set IpInfoChanged. The send command transmits only when
 * IpInfoChanged is true. Sending sets SettingsChangeInProgress, which makes SettingsEditable false
 * until HandleDisplay or HandlePrepare clears it.
 */
using PRIRORA.AssignerLib;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Windows.Input;

namespace PRIRORA.UIFramework.Assigner
{
	public class IpAddressSettingsViewModel : AssignerControlViewModel
	{
		private string m_ipAddress;
		private string m_subnetMask;
		private string m_gatewayAddress;
		private string m_adapterControlPanelName;
		private string m_configurationErrorStr;
		private bool m_settingsChangeInProgress;
		private bool m_ipInfoChanged;
		private bool m_addressesEditable;

		/// <summary>
		/// This is the external permission set by UpdateSettingsChangesAllowed, and
		/// SettingsEditable combines it with SettingsChangeInProgress. It starts true, so editing
		/// is allowed until it is turned off.
		/// </summary>
		bool m_settingsEditableCache = true;

		public IpAddressSettingsViewModel()
		{
			LastReceivedArgs = new IpSettingsValueEventArgs();

			InitialiseCommands();
		}

		protected IpSettingsValueEventArgs LastReceivedArgs { get; set; }

		protected AdapterAddressMode Mode { get; set; }

		public bool SettingsEditable => SettingsChangeInProgress == false && m_settingsEditableCache;

		public bool SettingsChangeInProgress
		{
			get => m_settingsChangeInProgress;
			set
			{
				if (value != m_settingsChangeInProgress)
				{
					m_settingsChangeInProgress = value;
					OnPropertyChanged(nameof(SettingsChangeInProgress));
					OnPropertyChanged(nameof(SettingsEditable));
				}
			}
		}

		public bool IpInfoChanged
		{
			get => m_ipInfoChanged;
			set
			{
				if (value != m_ipInfoChanged)
				{
					m_ipInfoChanged = value;
					OnPropertyChanged(nameof(IpInfoChanged));
				}
			}
		}

		public bool IpAddressValid { get; private set; }

		public bool NetmaskValid { get; private set; }

		public bool GatewayAddressValid { get; private set; }

		public bool AddressesEditable
		{
			get => m_addressesEditable;
			set
			{
				if (value != m_addressesEditable)
				{
					m_addressesEditable = value;
					OnPropertyChanged(nameof(AddressesEditable));
				}
			}
		}

		public bool DhcpMode => Mode == AdapterAddressMode.Dhcp;

		public bool FixedMode => Mode == AdapterAddressMode.Fixed;

		public string IpAddress
		{
			get => m_ipAddress;
			set
			{
				if (value != m_ipAddress)
				{
					m_ipAddress = value;
					// A blank or whitespace entry is not kept; it is replaced by the last received
					// address, so clearing the field reverts it instead of leaving it empty.
					if (string.IsNullOrWhiteSpace(m_ipAddress))
					{
						m_ipAddress = LastReceivedArgs.IpAddress;
					}

					// Validity is stored before the change check because CheckForChangedSettings
					// reads it. An invalid address keeps IpInfoChanged false.
					IpAddressValid = CheckIpAddrFormat(m_ipAddress);
					OnPropertyChanged(nameof(IpAddressValid));

					OnPropertyChanged(nameof(IpAddress));

					CheckForChangedSettings();
				}
			}
		}

		public string SubnetMask
		{
			get => m_subnetMask;
			set
			{
				// Follows the same revert-on-blank, validate, then change-check sequence as
				// IpAddress.
				if (value != m_subnetMask)
				{
					m_subnetMask = value;
					if (string.IsNullOrWhiteSpace(m_subnetMask))
					{
						m_subnetMask = LastReceivedArgs.SubnetMask;
					}

					NetmaskValid = CheckIpAddrFormat(m_subnetMask);
					OnPropertyChanged(nameof(NetmaskValid));

					OnPropertyChanged(nameof(SubnetMask));

					CheckForChangedSettings();
				}
			}
		}

		public string GatewayAddress
		{
			get => m_gatewayAddress;
			set
			{
				// Follows the same revert-on-blank, validate, then change-check sequence as
				// IpAddress.
				if (value != m_gatewayAddress)
				{
					m_gatewayAddress = value;
					if (string.IsNullOrWhiteSpace(m_gatewayAddress))
					{
						m_gatewayAddress = LastReceivedArgs.Gateway;
					}

					GatewayAddressValid = CheckIpAddrFormat(m_gatewayAddress);
					OnPropertyChanged(nameof(GatewayAddressValid));

					OnPropertyChanged(nameof(GatewayAddress));

					CheckForChangedSettings();
				}
			}
		}

		public string AdapterControlPanelName
		{
			get => m_adapterControlPanelName;
			set
			{
				if (value != m_adapterControlPanelName)
				{
					m_adapterControlPanelName = value;
					OnPropertyChanged(nameof(AdapterControlPanelName));
				}
			}
		}

		public string ConfigurationErrorStr
		{
			get => m_configurationErrorStr;
			set
			{
				if (value != m_configurationErrorStr)
				{
					m_configurationErrorStr = value;
					OnPropertyChanged(nameof(ConfigurationErrorStr));
					OnPropertyChanged(nameof(ConfigurationErrorStatus));
				}
			}
		}

		/// <summary>
		/// This is true whenever the error string has non-whitespace text, so a null or empty
		/// string hides the error. The setter of ConfigurationErrorStr raises both notifications.
		/// </summary>
		public bool ConfigurationErrorStatus => !string.IsNullOrWhiteSpace(m_configurationErrorStr);

		public ICommand SetDhcpCommand { get; private set; }

		public ICommand SetFixedCommand { get; private set; }

		public ICommand SendSettingsCommand { get; private set; }

		/// <summary>
		/// SettingsEditable is raised only when the permission actually changes. An in-progress
		/// send still keeps editing off whatever this is set to.
		/// </summary>
		public void UpdateSettingsChangesAllowed(bool allowed)
		{
			if (m_settingsEditableCache != allowed)
			{
				m_settingsEditableCache = allowed;
				OnPropertyChanged(nameof(SettingsEditable));
			}
		}

		/// <summary>
		/// Resets the fields to a DHCP default. SetAddressMode first reloads the fields from
		/// LastReceivedArgs, then the defaults overwrite them. The change check therefore compares
		/// the defaults against whatever baseline LastReceivedArgs still holds.
		/// </summary>
		protected override void HandlePrepare(PrepareEventArgs e)
		{
			SetAddressMode(AdapterAddressMode.Dhcp);
			IpAddress = IpSettingsValueEventArgs.DefaultIpAddrStr;
			SubnetMask = IpSettingsValueEventArgs.DefaultIpAddrStr;
			GatewayAddress = IpSettingsValueEventArgs.DefaultIpAddrStr;
			AdapterControlPanelName = "";
			ConfigurationErrorStr = "";
			SettingsChangeInProgress = false;
		}

		/// <summary>
		/// Other argument types are ignored. The received args become the baseline before the mode
		/// and fields are applied, so the fields match it and IpInfoChanged ends false. Clearing
		/// SettingsChangeInProgress ends a pending send.
		/// </summary>
		protected override void HandleDisplay(ValueEventArgs e)
		{
			if (e is IpSettingsValueEventArgs args)
			{
				LastReceivedArgs = args;

				SetAddressMode(LastReceivedArgs.Mode);
				UpdateIpSettings(LastReceivedArgs);

				AddressesEditable = Mode == AdapterAddressMode.Fixed;
				ConfigurationErrorStr = args.ConfigurationErrorString;
				SettingsChangeInProgress = false;
			}
		}

		protected void UpdateIpSettings(IpSettingsValueEventArgs args)
		{
			IpAddress = args.IpAddress;
			SubnetMask = args.SubnetMask;
			GatewayAddress = args.Gateway;

			AdapterControlPanelName = args.ConnectionName;
		}

		private void InitialiseCommands()
		{
			SetDhcpCommand = new SimpleCommand { ExecuteDelegate = OnSetDhcp };
			SetFixedCommand = new SimpleCommand { ExecuteDelegate = OnSetFixed };
			SendSettingsCommand = new SimpleCommand { ExecuteDelegate = OnSendSettings };
		}

		/// <summary>
		/// Does nothing unless IpInfoChanged is true. The in-progress flag is set before sending
		/// and is cleared only by HandleDisplay or HandlePrepare.
		/// </summary>
		protected virtual void SendSettings()
		{
			if (IpInfoChanged)
			{
				SettingsChangeInProgress = true;

				EventAssignerControl.Send(
					new IpSettingsValueEventArgs
					{
						Mode = Mode,
						IpAddress = IpAddress,
						Gateway = GatewayAddress,
						SubnetMask = SubnetMask
					});
			}
		}

		protected void CheckForChangedSettings()
		{
			bool valid = IpAddressValid && NetmaskValid && GatewayAddressValid;

			IpInfoChanged = valid && (m_ipAddress != LastReceivedArgs.IpAddress ||
			                           m_subnetMask != LastReceivedArgs.SubnetMask ||
			                           m_gatewayAddress != LastReceivedArgs.Gateway ||
			                           Mode != LastReceivedArgs.Mode);

			// Addresses are editable only in Fixed mode, and this is recomputed on every check.
			AddressesEditable = Mode == AdapterAddressMode.Fixed;
		}

		/// <summary>
		/// Switching mode discards typed addresses, because the fields are reloaded from
		/// LastReceivedArgs before the change check. DhcpMode and FixedMode are raised by hand
		/// because they are computed from Mode.
		/// </summary>
		protected void SetAddressMode(AdapterAddressMode mode)
		{
			Mode = mode;
			OnPropertyChanged(nameof(DhcpMode));
			OnPropertyChanged(nameof(FixedMode));
			UpdateIpSettings(LastReceivedArgs);
			CheckForChangedSettings();
		}

		/// <summary>
		/// The IP address, subnet mask and gateway all go through the same IPv4 string check.
		/// </summary>
		protected bool CheckIpAddrFormat(string ipStr)
		{
			return IpAddressUtils.ValidIpv4String(ipStr);
		}

		private void OnSetDhcp(object parameter)
		{
			SetAddressMode(AdapterAddressMode.Dhcp);
		}

		private void OnSetFixed(object parameter)
		{
			SetAddressMode(AdapterAddressMode.Fixed);
		}

		private void OnSendSettings(object parameter)
		{
			SendSettings();
		}
	}
}
