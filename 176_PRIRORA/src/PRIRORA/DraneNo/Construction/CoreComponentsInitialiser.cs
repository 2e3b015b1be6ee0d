/*
 * Init installs a network adapter configuration provider and monitor into the static
 * NetworkInterfaceManager by invoking the delegates held in CoreComponentsInitialiserFactories. It
 * then constructs a DanteSubscriptionsFunction. Each Init call invokes both factories once, so
 * calling Init again replaces the previously installed instances.
 */
namespace PRIRORA.DraneNo.Construction
{
	using System;
	using DanteDotNet.Network;
	using global::DraneNo;

	public static class CoreComponentsInitialiser
	{
		public static void Init(CoreComponentsInitialiserFactories factories)
		{
			NetworkInterfaceManager.NetworkAdapterConfigurationProvider = factories.NetworkAdapterConfigurationProviderFactory();
			NetworkInterfaceManager.NetworkAdapterMonitor = factories.NetworkAdapterMonitorFactory();
			
			// The new instance is not stored here.
			new DanteSubscriptionsFunction();
		}
	}

	public class CoreComponentsInitialiserFactories
	{
		private readonly Func<IProvidesNetworkAdapterConfiguration> networkAdapterConfigurationProviderFactory;
		private readonly Func<IMonitorsNetworkAdapters> networkAdapterMonitorFactory;

		public CoreComponentsInitialiserFactories(Func<IProvidesNetworkAdapterConfiguration> networkAdapterConfigurationProviderFactory, Func<IMonitorsNetworkAdapters> networkAdapterMonitorFactory)
		{
			this.networkAdapterConfigurationProviderFactory = networkAdapterConfigurationProviderFactory;
			this.networkAdapterMonitorFactory = networkAdapterMonitorFactory;
		}
		public Func<IProvidesNetworkAdapterConfiguration> NetworkAdapterConfigurationProviderFactory => networkAdapterConfigurationProviderFactory;
		public Func<IMonitorsNetworkAdapters> NetworkAdapterMonitorFactory => networkAdapterMonitorFactory;
	}
}
