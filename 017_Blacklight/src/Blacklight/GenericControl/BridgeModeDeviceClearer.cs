/*
 * Reacts to changes in a primary port's configured device type. When the port's configured mode is
 * a bridge mode, it clears the remote MADI devices that belong to that port. It also switches off
 * redundancy on every MADI port controller that currently has it enabled. All of this runs from
 * the driver's ConfiguredDeviceTypeChanged event, which the constructor subscribes to. The driver
 * and device manager are asserted non-null; the MADI controller is not.
 */
using System;
using System.Linq;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class BridgeModeDeviceClearer
	{
		/// <summary>
		/// Each blacklight port owns a block of eight consecutive entries in the remote MADI
		/// connector index list.
		/// </summary>
		private const int MadiPortsPerBlacklightPort = 8;

		private readonly PrimaryBlacklightPortDriver blacklightPortDriver;
		private readonly DeviceManager deviceManager;
		private readonly MadiOnBlacklightController madiOnBlacklightController;

		public BridgeModeDeviceClearer(PrimaryBlacklightPortDriver blacklightPortDriver, DeviceManager deviceManager,
			MadiOnBlacklightController madiOnBlacklightController)
		{
			PriroraAssert.Assert(blacklightPortDriver != null, "blacklightPortDriver != null");
			PriroraAssert.Assert(deviceManager != null, "deviceManager != null");
			this.blacklightPortDriver = blacklightPortDriver;
			this.deviceManager = deviceManager;
			this.blacklightPortDriver.ConfiguredDeviceTypeChanged += OnConfiguredDeviceTypeChanged;
			this.madiOnBlacklightController = madiOnBlacklightController;
		}

		/// <summary>
		/// Copied to an array once, when the type is first initialised, and shared by all
		/// instances.
		/// </summary>
		private static readonly int[] remoteMadiConnectorIndices = AudioEngine.RemoteMadiConnectorIndices.ToArray();

		private void OnConfiguredDeviceTypeChanged(object sender, EventArgs e)
		{
			// When the configured mode is not a bridge mode, the event does nothing at all.
			if (!this.blacklightPortDriver.ConfiguredBlacklightPortMode.BlacklightPortMode.IsBridgeMode())
				return;
			ClearRemoteMadiDevices(this.blacklightPortDriver.IndexInRange);
			foreach (var madiPortController in madiOnBlacklightController.AllMadiPortControllers)
				if (madiPortController.RedundancyEnabledStateFunction.CurrentBoolValue.BoolValue)
					madiPortController.RedundancyEnabledStateFunction.SetValue(
						new BoolValueEventArgs(false), false, FunctionNewValueOrigin.User);
		}

		private void ClearRemoteMadiDevices(int portIndex)
		{
			// Example: portIndex 2 skips the first 16 connector indices and clears the next 8,
			// list positions 16 to 23. If the list is shorter, Skip and Take yield fewer entries
			// or none, and nothing fails.
			foreach (var r in remoteMadiConnectorIndices
				.Skip(portIndex * MadiPortsPerBlacklightPort)
				.Take(MadiPortsPerBlacklightPort))
				deviceManager.ClearDevice(r, 0,
					PRIRORA.IODevice.DeviceCollection.RemovalPolicy.AssociatedWithThisAddressOnly);
		}
	}
}
