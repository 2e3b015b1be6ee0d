using System;
using System.Linq;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.DraneNo.Network
{
	/// <summary>
	/// Default implementation of the network adapter monitor.
	/// Supports both configured and auto-discovered networks.
	/// </summary>
	public sealed class DefaultNetworkAdapterMonitor : IMonitorsNetworkAdapters, IDisposable
	{
		private PerNetworkResources<AdapterConfig> m_watchedAdapters;
		private PerNetworkResources<bool> m_networkAdentersIpEnabled;

		public DefaultNetworkAdapterMonitor()
		{
		}

		/// <summary>
		/// Old subscriptions are dropped first so adapters from an earlier call no longer raise
		/// updates here.
		/// </summary>
		public void SetNetworkAdaptersToMonitor(PerNetworkResources<string> networkAdapterNames)
		{
			ClearAdaptersAndSubscriptions();

			// Cleared directly, not through the property, so no change is raised for the reset;
			// the rebuild below raises one whenever it produces a value.
			m_networkAdentersIpEnabled = null;
			SubscribeToNetworkAdapters(networkAdapterNames);
			UpdateNetworddapterEnabled();
		}

		public PerNetworkResources<bool> NetworkAdaptersIpEnabled
		{
			get => m_networkAdentersIpEnabled;
			private set
			{
				// Raises the event only when the value moves between null and non-null, or two
				// non-null values differ by Equals.
				if ((value == null && m_networkAdentersIpEnabled != null) ||
				    (value != null && (m_networkAdentersIpEnabled == null || !value.Equals(m_networkAdentersIpEnabled))))
				{
					m_networkAdentersIpEnabled = value;
					NetworkAdaptersIpEnabledChanged?.Invoke(this, m_networkAdentersIpEnabled);
				}
			}
		}

		public event EventHandler<PerNetworkResources<bool>> NetworkAdaptersIpEnabledChanged;

		private static bool IsWindowsOrWindowsCe =>
			ProcessUtil.SoftwarePlatform == SoftwarePlatform.Windows ||
			ProcessUtil.SoftwarePlatform == SoftwarePlatform.WindowsEmbedded;

		void ClearAdaptersAndSubscriptions()
		{
			m_watchedAdapters?.ForEach(
				kvp =>
				{
					if (kvp.Value != null)
						kvp.Value.IpSettingsChanged -= AdapterIpSettingsChanged;
				});

			m_watchedAdapters = null;
		}

		void SubscribeToNetworkAdapters(PerNetworkResources<string> networkAdapterNames)
		{
			m_watchedAdapters =
				PerNetworkResources<AdapterConfig>.BuildFrom(
					networkAdapterNames.Select(kvp => BuildAdapterResource(kvp)));
		}

		private void AdapterIpSettingsChanged(object sender, IpSettingsChangeEventArgs e)
		{
			UpdateNetworddapterEnabled();
		}

		private void UpdateNetworddapterEnabled()
		{
			if (m_watchedAdapters != null)
			{
				// A network whose adapter was not found has a null config and reports true on
				// Windows or Windows CE, false elsewhere.
				NetworkAdaptersIpEnabled = PerNetworkResources<bool>.BuildFrom(
					// Get adapter config for every requested adapter.
					// Get IP setting for the config.
					// p.Value is adapter config.
					// If no adapter found then default to whether running on Windows.
					m_watchedAdapters.Select(p => p.Value?.CurrentIpSettings.IpEnabled ?? IsWindowsOrWindowsCe));
			}
		}

		/// <summary>
		/// Unsubscribing breaks the link from each adapter back to this monitor.
		/// </summary>
		public void Dispose()
		{
			// Release the reference, otherwise there's going to be one circular reference
			// and the objects will only get released when gen2 garbage collection kicks in
			ClearAdaptersAndSubscriptions();
		}

		/// <summary>
		/// Queries PRIRORA wrapper for the network adapter and subscribes to
		/// the IP settings changed event.
		/// </summary>
		private AdapterConfig BuildAdapterResource(
			System.Collections.Generic.KeyValuePair<NetworkId, string> p)
		{
			var connName = p.Value;
			// The first adapter whose connection name matches exactly wins; its event is
			// subscribed here, so ClearAdaptersAndSubscriptions must undo it.
			foreach (NetAdapterId adapterId in Enum.GetValues(typeof(NetAdapterId)))
			{
				var adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adapterId);
				if (adapterConfig != null && adapterConfig.ConnectionName.Equals(connName))
				{
					adapterConfig.IpSettingsChanged += AdapterIpSettingsChanged;
					return adapterConfig;
				}
			}

			// Null stands for an adapter not found, which later falls back to the platform
			// default.
			return null;
		}
	}
}
