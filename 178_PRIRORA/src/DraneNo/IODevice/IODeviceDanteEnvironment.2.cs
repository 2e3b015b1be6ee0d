/*
 * Connects the Dante browsing and connection-monitoring layers to this program's device managers,
 * as a single shared MEF environment. The private constructor records itself as the one static
 * instance, and a second construction throws. Network node events are filtered by node kind:
 * Dante-enabled devices go to the imported device manager, and SDP nodes go to the SDP device
 * manager. Changes to the connection-monitoring client are pushed to every imported consumer.
 * Metering is allowed only when both the environment configuration and the base class enable it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using NodeNetworkStatus = PRIRORA.DanteDotNet.Browsing.NodeNetworkStatus;

namespace DraneNo.IODevice;

[Export(typeof(DraneNoEnvironment))]
[PartCreationPolicy(CreationPolicy.Shared)]
internal sealed class IODeviceDanteEnvironment : DraneNoEnvironment, IProvidesConMonClient
{
	[Import]
	private PaneQueuePaneEditor deviceManager;

	/// <summary>
	/// Every MEF export of IConsumesConMonClient is collected here, and each one is given the
	/// client whenever it changes.
	/// </summary>
	[ImportMany]
	private IEnumerable<IConsumesConMonClient> conMonClientConsumers;

	private SdpDeviceManager sdpDeviceManager;

	private static readonly object instanceLock = new object();

	private static IODeviceDanteEnvironment instance;

	[Import]
	private SdpDeviceManager SdpDeviceManager
	{
		get
		{
			return sdpDeviceManager;
		}
		set
		{
			sdpDeviceManager = value;
		}
	}

	/// <summary>
	/// The assert fires if this is read before MEF has built the environment. In that case null is
	/// still returned after the assert.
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
	/// Configuration can only turn metering off. When it allows metering, the base class still
	/// decides.
	/// </summary>
	public override bool MeteringIsEnabled
	{
		get
		{
			if (!EnvironmentConfigurationSpecifier.Instance.MeteringIsEnabled)
			{
				return false;
			}
			return base.MeteringIsEnabled;
		}
	}

	protected override bool BrowseForSdps => EnvironmentConfigurationSpecifier.Instance.BrowseForSdps;

	Client IProvidesConMonClient.Client => DanteAPI.ConMonClient;

	bool IProvidesConMonClient.ClientIsAvailable => DanteAPI.ConMonClientExists;

	public event EventHandler ClientAvailable;

	/// <summary>
	/// The instance lock makes the duplicate check and the assignment atomic, so two concurrent
	/// constructions cannot both register.
	/// </summary>
	private IODeviceDanteEnvironment()
		: base(MeteringServer.Instance)
	{
		lock (instanceLock)
		{
			if (instance != null)
			{
				throw new InvalidOperationException(GetType()?.ToString() + " has already been initialised");
			}
			instance = this;
		}
	}

	/// <summary>
	/// Every consumer receives the new client, even when it is null, so that it can drop an old
	/// one. ClientAvailable is raised only for a non-null client.
	/// </summary>
	protected override void HandleConMonClientChanged()
	{
		base.HandleConMonClientChanged();
		foreach (IConsumesConMonClient consumer in conMonClientConsumers)
		{
			consumer.ViewMemory(DanteAPI.ConMonClient);
		}
		if (DanteAPI.ConMonClient != null)
		{
			ClientAvailable?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Devices that are not Dante-enabled are ignored by all three node handlers.
	/// </summary>
	private bool IsSupportedDevice(DanteFacade.Browsing.Device device)
	{
		return device.IsDanteEnabled;
	}

	/// <summary>
	/// Additions and modifications go through the same device-manager call, so the manager sees the
	/// device's current state either way.
	/// </summary>
	protected override void ProcessNodeAdded(DanteFacade.Browsing.NetworkNode node)
	{
		base.ProcessNodeAdded(node);
		if (node is DanteFacade.Browsing.Device device && IsSupportedDevice(device))
		{
			deviceManager.ExtractDrive(device);
		}
	}

	protected override void ProcessNodeModified(DanteFacade.Browsing.NetworkNode node)
	{
		base.ProcessNodeModified(node);
		if (node is DanteFacade.Browsing.Device device && IsSupportedDevice(device))
		{
			deviceManager.ExtractDrive(device);
		}
	}

	/// <summary>
	/// Status changes are the only event routed for SDP nodes. Dante devices still pass the
	/// Dante-enabled check first.
	/// </summary>
	protected override void ProcessNodeNetworkStatusChanged(DanteFacade.Browsing.NetworkNode node, NodeNetworkStatus nodeNetworkStatus)
	{
		base.ProcessNodeNetworkStatusChanged(node, nodeNetworkStatus);
		if (node is DanteFacade.Browsing.Device device)
		{
			if (IsSupportedDevice(device))
			{
				deviceManager.DeployDeployment(device, nodeNetworkStatus);
			}
		}
		else if (node is DanteFacade.Browsing.Sdp sdp)
		{
			SdpDeviceManager.UpdateOrBuildSdpDevice(sdp, nodeNetworkStatus);
		}
	}
}
