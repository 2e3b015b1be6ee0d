using System.ComponentModel.Composition;
using System.Collections.Generic;
using System;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DraneNo.IODevice
{
	/// <summary>
	/// Adds a diagnostics Level for each hosted Dante device.
	/// </summary>
	[Export(typeof(IServerBootstrapComponent))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	sealed class DeviceLevelsBootstrapper : ServerBootstrapComponent
	{

		/// <summary>
		/// Dictionary of devices and their Levels.
		/// </summary>
		private readonly Dictionary<int, CmdLevel> deviceLevels =
			new Dictionary<int, CmdLevel>();

		/// <summary>
		/// Per-device levels are added to and removed from this shared level.
		/// </summary>
		private readonly IODeviceCommandLevel ioDeviceCommandLevel;

		[ImportingConstructor]
		private DeviceLevelsBootstrapper(IODeviceCommandLevel ioDeviceCommandLevel)
		{
			this.ioDeviceCommandLevel = ioDeviceCommandLevel;

			DeviceCollection devices =
				DanteDevicesHost.Instance.HostedDevices;

			// Only devices integrated after this subscription get a level here.
			devices.HostedDeviceIntegrated +=
				new EventHandler<DeviceEventArgs>(deviceIntegrated);

			devices.RemovedDevice +=
				new EventHandler<DeviceEventArgs>(deviceRemoved);
		}

		/// <summary>
		/// Obtain a Level identifier based on a device driver's index
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>Device identifier</returns>
		private static string getLevelName(int index)
		{
			// For example, index 3 gives "D3". The invariant culture keeps the digits the same on
			// every locale.
			return "D" + index.ToString(
				System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Obtain a Level description based on a device driver's index
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>Device description</returns>
		private static string getLevelDescription(int index)
		{
			return String.Format(
				"Diagnostics for the device at index {0}.", index);
		}

		/// <summary>
		/// Creates a Level that corresponds to the device at the given
		/// index.  It is the parent node for all Dante IO Device commands
		/// per device.
		/// </summary>
		/// <param name="index">The index of the device</param>
		private static CmdLevel createDeviceLevel(int index)
		{
			return new CmdLevel(
				getLevelName(index), getLevelDescription(index));
		}

		/// <summary>
		/// Builds commands for the provided device driver collection.
		/// </summary>
		/// <param name="cmdLevel">The Level that will become the parent node
		/// for device specific Level.</param>
		/// <param name="deviceDriver">Thie device driver against which
		/// commands should be built.</param>
		private static void buildCommands(
			CmdLevel cmdLevel, DanteDeviceDriver deviceDriver)
		{
			PriroraAssert.Assert(null != cmdLevel, "cmdLevel != null");
			PriroraAssert.Assert(null != deviceDriver, "deviceDriver != null");

			// These command objects register themselves on cmdLevel inside their constructors, so
			// their references are not kept.
			new IndexedDeviceNameCommand(deviceDriver.Host,
				deviceDriver.IndexOnHost, cmdLevel);

			new IndexedDeviceIoSubmitNameCommand(deviceDriver.Host,
				deviceDriver.IndexOnHost, cmdLevel);

			// The serial connection level is added only for drivers of this type.
			IHostsConfigurableSerialConnection danteDevice =
				 deviceDriver as IHostsConfigurableSerialConnection;

			if (null != danteDevice)
			{
				SerialConnectionCmdLevel serialLevel
					= new SerialConnectionCmdLevel(danteDevice);

				cmdLevel.AddCmd(serialLevel.CmdLevel);
			}

			deviceDriver.AddCommands(cmdLevel);
		}

		private void deviceIntegrated(object sender, DeviceEventArgs args)
		{
			// A driver that is not a DanteDeviceDriver becomes null here and fails the assertion
			// in AddDeviceLevel.
			this.AddDeviceLevel(
				args.DeviceDriver as DanteDeviceDriver);
		}

		private void deviceRemoved(object sender, DeviceEventArgs args)
		{
			this.RemoveDeviceLevel(
				args.DeviceDriver as DanteDeviceDriver);
		}

		public bool AddDeviceLevel(
			DanteDeviceDriver deviceDriver)
		{
			PriroraAssert.Assert(null != deviceDriver);
			int index = deviceDriver.IndexOnHost;

			// Events may arrive on different threads. The lock keeps the check, the add and the
			// registration together.
			lock (this.deviceLevels)
			{
				// The key is the host index, so a second integration at the same index is ignored
				// and keeps the original level.
				if (this.deviceLevels.ContainsKey(index))
				{
					return false; 
					//We already know about this device.
				}

				CmdLevel deviceCmdLevel = createDeviceLevel(index);
				// Commands are built before the level is published, so users never see a
				// half-filled level.
				buildCommands(deviceCmdLevel, deviceDriver);
				this.deviceLevels.Add(index, deviceCmdLevel);
				this.ioDeviceCommandLevel.IODeviceLevel
					.AddCmd(deviceCmdLevel);
			}

			return true;
		}

		public bool RemoveDeviceLevel(DanteDeviceDriver deviceDriver)
		{
			PriroraAssert.Assert(null != deviceDriver);
			int index = deviceDriver.IndexOnHost;
			CmdLevel deviceCmdLevel;

			lock (this.deviceLevels)
			{
				// Unknown indexes return false, so removing twice is harmless.
				if (
					false == this.deviceLevels.TryGetValue(
						index, out deviceCmdLevel))
				{
					return false;
				}

				this.ioDeviceCommandLevel.IODeviceLevel
					.RemoveCmd(deviceCmdLevel);

				this.deviceLevels.Remove(index);
			}

			return true;
		}
	}
}
