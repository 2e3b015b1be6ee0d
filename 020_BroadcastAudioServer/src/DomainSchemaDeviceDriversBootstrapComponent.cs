/*
 * Builds device drivers from the domain schema for every online network IO host. It runs once at
 * composition, and again whenever the builder's readiness changes or a snapshot finishes loading.
 * Every trigger goes through BuildDeviceDrivers, which does nothing until the builder reports
 * ready.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib.Platform.Composition;

namespace BroadcastAudioServer
{
	[Export(typeof (IServerBootstrapComponent))]
	internal sealed class DomainSchemaDeviceDriversBootstrapComponent : ServerBootstrapComponent
	{
		private readonly DomainSchemaDeviceDriversBuilder deviceDriversBuilder;

		[ImportingConstructor]
		private DomainSchemaDeviceDriversBootstrapComponent(DomainSchemaDeviceDriversBuilder builder)
		{
			deviceDriversBuilder = builder;
			deviceDriversBuilder.IsReadyChanged += new EventHandler(OnBuilderIsReadyChanged);
			NetManager.Instance.Snapshotter.LoadedSnapshot += new EventHandler(OnSnapshotLoaded);
            // Building here covers a builder that is already ready before either event fires.
            BuildDeviceDrivers();
		}

        private static bool IsConnectedToReality(Host host)
		{
            return host.NetStatus == NetworkStatus.Online;
		}

        private void BuildDeviceDrivers()
		{
			if (!deviceDriversBuilder.IsReady)
			{
				return;
			}
			// Each trigger walks all online hosts again, so the same host can be passed to the
			// builder on several events.
			foreach (var host in NetworkIoHostsProvider.NetworkIoHosts.Where<Host>(IsConnectedToReality))
			{
				deviceDriversBuilder.BuildDeviceDriverFromDomainSchema(host);
			}
		}

		private void OnBuilderIsReadyChanged(object sender, EventArgs e)
		{
            BuildDeviceDrivers();
		}

		private void OnSnapshotLoaded(object sender, EventArgs e)
		{
            BuildDeviceDrivers();
		}
	}
}
