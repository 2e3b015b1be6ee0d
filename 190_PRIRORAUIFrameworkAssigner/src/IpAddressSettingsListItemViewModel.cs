/*
 * An IP settings entry for one adapter in a list. It is initialised directly through
 * IpAddressSettingsInit. Changes go through a master assigner control given at construction
 * instead of the inherited one. Outgoing settings also carry the adapter identifier and connection
 * name captured at initialisation.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
	public class IpAddressSettingsListItemViewModel : IpAddressSettingsViewModel
	{
		private readonly EventAssignerControl m_masterEventAssignerControl;

		public IpAddressSettingsListItemViewModel(EventAssignerControl masterEventAssignerControl)
		{
			m_masterEventAssignerControl = masterEventAssignerControl;
		}

		public string UniqueAdapterIdentifier { get; private set; }

		public string ConnectionName { get; private set; }

		public int ExternalConnectionOrder { get; private set; }

		/// <summary>
		/// Does nothing for null. Follows the same steps as the base HandleDisplay, plus the
		/// identity fields. LastReceivedArgs is set first so that SetAddressMode reloads the fields
		/// from the new baseline.
		/// </summary>
		public void IpAddressSettingsInit(IpSettingsValueEventArgs args)
		{
			if (args == null)
			{
				return;
			}

			LastReceivedArgs = args;

			SetAddressMode(args.Mode);
			UpdateIpSettings(args);

			AddressesEditable = Mode == AdapterAddressMode.Fixed;
			ConfigurationErrorStr = args.ConfigurationErrorString;
			SettingsChangeInProgress = false;

			UniqueAdapterIdentifier = args.UniqueAdapterIdentifier;
			ConnectionName = args.ConnectionName;
			ExternalConnectionOrder = args.ExternalConnectionOrder;
		}

		protected override void SendSettings()
		{
			// If no master control was given, nothing is sent and the in-progress flag stays
			// unchanged.
			if (IpInfoChanged && m_masterEventAssignerControl is { })
			{
				SettingsChangeInProgress = true;

				m_masterEventAssignerControl.Send(
					new IpSettingsValueEventArgs
					{
						UniqueAdapterIdentifier = UniqueAdapterIdentifier,
						ConnectionName = ConnectionName,
						Mode = Mode,
						IpAddress = IpAddress,
						Gateway = GatewayAddress,
						SubnetMask = SubnetMask
					});
			}
		}
	}
}
