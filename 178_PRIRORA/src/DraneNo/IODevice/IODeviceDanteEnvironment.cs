/*
 * Acts as the single shared, MEF-exported Dante environment: it turns browsed network nodes into
 * device drivers and hands the ConMon client to interested consumers. Construction records the one
 * instance under a lock, and Instance reads it back. Node added and modified events for
 * Dante-enabled devices go to the imported BrowsedDeviceHandler. Network status changes go to that
 * handler for devices, or to SdpDeviceManager for Sdp nodes. When the ConMon client changes, each
 * imported consumer is given the current client, and ClientAvailable subscribers are raised only
 * if a client now exists. Metering and SDP browsing are gated by
 * EnvironmentConfigurationSpecifier.
 */
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
	[Export(typeof(DraneNoEnvironment))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class IODeviceDanteEnvironment : DraneNoEnvironment, IProvidesConMonClient
	{
		#region Construction

		/// <summary>
		/// The constructor is private, so only MEF's shared creation policy builds it; a second
		/// construction throws while the static instance is already set.
		/// </summary>
		private IODeviceDanteEnvironment()
			:
			base(PRIRORA.DraneNo.Metering.MeteringServer.Instance)
		{
			lock(instanceLock)
			{
				if (instance != null)
					throw new InvalidOperationException(GetType() + " has already been initialised");

				instance = this;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Asserts that construction has already happened before returning the stored instance; the
		/// lock pairs with the one taken in the constructor.
		/// </summary>
		internal static IODeviceDanteEnvironment Instance
		{
			get
			{
				lock (instanceLock)
				{
					PriroraAssert.Assert(instance != null, "IODeviceDanteEnvironment Instance used before construction.");
					return instance;
				}
			}
		}

		/// <summary>
		/// Both the configuration flag and the base setting must be true; when configuration
		/// disables metering, the base value is never read.
		/// </summary>
		public override bool MeteringIsEnabled
		{
			get
			{
				if (!EnvironmentConfigurationSpecifier.Instance.MeteringIsEnabled)
					return false;
				return base.MeteringIsEnabled;
			}
		}

		#endregion

		#region Internal Methods

		[Import]
		private SdpDeviceManager SdpDeviceManager
		{
			get { return sdpDeviceManager; }
			set { sdpDeviceManager = value; }
		}

		#endregion

		#region private Methods

		protected override bool BrowseForSdps
		{
			get { return EnvironmentConfigurationSpecifier.Instance.BrowseForSdps; }
		}

		/// <summary>
		/// The base handler runs first; then every imported consumer receives the current client,
		/// which may be null, and the event fires only for a non-null client.
		/// </summary>
		protected override void HandleConMonClientChanged()
		{
			base.HandleConMonClientChanged();

			foreach(var device in conMonClientConsumers)
				device.ViewMemory(DanteAPI.ConMonClient);

			if (DanteAPI.ConMonClient != null)
				clientAvailable?.Invoke(this, EventArgs.Empty);
		}

		bool IsDanteEnabled(Device device)
		{
			return device.IsDanteEnabled;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Non-device nodes, and devices without Dante, get only the base handling.
		/// </summary>
		protected override void ProcessNodeAdded(NetworkNode node)
		{
			base.ProcessNodeAdded(node);

			var device = node as Device;
			if (null != device && IsDanteEnabled(device))
				deviceManager.UpdateOrBuildDeviceDrivers(device);
		}

		protected override void ProcessNodeModified(NetworkNode node)
		{
			base.ProcessNodeModified(node);

			var device = node as Device;
			if (null != device && IsDanteEnabled(device))
				deviceManager.UpdateOrBuildDeviceDrivers(device);
		}

		/// <summary>
		/// Devices update their existing drivers with the new status, Sdp nodes build or update an
		/// SDP device, and any other node type gets only the base handling.
		/// </summary>
		protected override void ProcessNodeNetworkStatusChanged(NetworkNode node, PRIRORA.DanteDotNet.Browsing.NodeNetworkStatus nodeNetworkStatus)
		{
			base.ProcessNodeNetworkStatusChanged(node, nodeNetworkStatus);

			var device = node as Device;
			if (null != device)
			{
				if (IsDanteEnabled(device))
					deviceManager.UpdateSdpDeviceDrivers(device, nodeNetworkStatus);
			}
			else
			{
				var sdp = node as Sdp;
				if (sdp != null)
					SdpDeviceManager.UpdateOrBuildSdpDevice(sdp, nodeNetworkStatus);
			}
		}

		#endregion

		#region IProvidesConMonClient Members

		Client IProvidesConMonClient.Client
		{
			get { return DanteAPI.ConMonClient; }
		}

		/// <summary>
		/// Lock-free add and remove: each pass combines or removes against a snapshot of the
		/// delegate, and CompareExchange stores the result only if no other thread has swapped the
		/// field in the meantime; otherwise the loop retries with the newer value.
		/// </summary>
		public event EventHandler ClientAvailable
		{
			add
			{
				var orig = clientAvailable;
				EventHandler result;
				do
				{
					result = orig;
					var updated = (EventHandler)Delegate.Combine(result, value);
					orig = System.Threading.Interlocked.CompareExchange(ref clientAvailable, updated, result);
				} while (orig != result);
			}
			remove
			{
				var orig = clientAvailable;
				EventHandler result;
				do
				{
					result = orig;
					var updated = (EventHandler)Delegate.Remove(result, value);
					orig = System.Threading.Interlocked.CompareExchange(ref clientAvailable, updated, result);
				} while (orig != result);
			}
		}

		bool IProvidesConMonClient.ClientIsAvailable
		{
			get { return DanteAPI.ConMonClientExists; }
		}

		#endregion

		#region Member Variables

		[Import]
		BrowsedDeviceHandler deviceManager;

		/// <summary>
		/// Every MEF export of IConsumesConMonClient, each notified in HandleConMonClientChanged.
		/// </summary>
		[ImportMany]
		IEnumerable<IConsumesConMonClient> conMonClientConsumers;

		SdpDeviceManager sdpDeviceManager;

		static IODeviceDanteEnvironment instance;
		static readonly object instanceLock = new object();

		/// <summary>
		/// Backing delegate for ClientAvailable, changed only through the CompareExchange loops and
		/// read when raising the event.
		/// </summary>
		EventHandler clientAvailable;

		#endregion
	}
}
