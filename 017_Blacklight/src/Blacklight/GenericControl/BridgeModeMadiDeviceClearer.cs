/*
 * Reacts to a primary Blacklight port's configured device type changing. When the port's
 * configured mode is a bridge mode, it clears the eight remote MADI connector devices that belong
 * to that port and turns off redundancy on every MADI port controller where it is on. The
 * constructor subscribes the object to the driver's event, so the driver's delegate keeps it alive
 * even when its creator keeps no reference.
 */
using System;
using System.Linq;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.BulkIO;
using static PRIRORA.IODevice.DeviceCollection;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
    internal class BridgeModeMadiDeviceClearer
    {
        public BridgeModeMadiDeviceClearer(PrimaryBlacklightPortDriver blacklightPortDriver, DeviceManager deviceManager, MadiOnBlacklightController madiOnBlacklightController)
        {
            PriroraAssert.Assert(blacklightPortDriver != null, "blacklightPortDriver != null");
            PriroraAssert.Assert(deviceManager != null, "deviceManager != null");

            _blacklightPortDriver = blacklightPortDriver;
            _deviceManager = deviceManager;
            _blacklightPortDriver.ConfiguredDeviceTypeChanged += OnConfiguredDeviceTypeChanged;

            _madiOnBlacklightController = madiOnBlacklightController;
        }

        private void OnConfiguredDeviceTypeChanged(object sender, EventArgs e)
        {
            // Any non-bridge mode leaves both the connectors and redundancy as they are.
            if (!_blacklightPortDriver.ConfiguredBlacklightPortMode.BlacklightPortMode.IsBridgeMode())
            {
                return;
            }

            ClearMadiConnectors(_blacklightPortDriver.IndexInRange); 

            foreach (var madiPortController in _madiOnBlacklightController.AllMadiPortControllers)
            {
                // Only controllers whose redundancy is currently on are written, each set to false
                // as an application-driven change.
                if (madiPortController.RedundancyEnabledStateFunction.CurrentBoolValue.BoolValue)
                {
                    madiPortController.RedundancyEnabledStateFunction.SetValue(new BoolValueEventArgs(false), false,
                                                                            FunctionNewValueOrigin.ApplicationDriven);
                }
            }
        }

        /// <summary>
        /// Each port owns a block of eight consecutive entries in the remote MADI connector list.
        /// For port index 2 this skips 16 and clears entries 16 to 23. If the list is shorter, Take
        /// yields fewer entries or none.
        /// </summary>
        private void ClearMadiConnectors(int blacklightPortIndex)
        {
            foreach(var madiConnectorIndex in MadiConnectorIndices.Skip(blacklightPortIndex * 8).Take(8))
            {
                _deviceManager.ClearDevice(madiConnectorIndex, 0, RemovalPolicy.ClearDeviceConfiguration);
            }
        }

        private readonly PrimaryBlacklightPortDriver _blacklightPortDriver;
        private readonly DeviceManager _deviceManager;
        private readonly MadiOnBlacklightController _madiOnBlacklightController;
        /// <summary>
        /// Filled once when the type is first used and shared by all instances.
        /// </summary>
        private static readonly int[] MadiConnectorIndices = PRIRORA.AudioEngineLib.AudioEngine.RemoteMadiConnectorIndices.ToArray();
    }
}
