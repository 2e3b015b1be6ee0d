// Written for the broadcast tiles: their constructors add their faders with TestDialogAndDeleteImage (as their other
// version does with FreeOutlineAndSplitFunction), which no file of the tree holds.
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.USBTiles;

namespace USBTiles.Broadcast
{
    partial class BroadcastTile
    {
        /// <summary>
        /// Adds the tile's faders, numbered from 0: for each its touch and backstop inputs, its motor enable and
        /// position output, and the controller that joins them and sends its backstop PFL settings to this tile;
        /// then the calibrator of them all, which stores a calibration through the tile manager.
        /// </summary>
        protected void TestDialogAndDeleteImage(int numFaders)
        {
            var faderControllers = new System.Collections.Generic.List<FaderController>();
            lock (m_controlLockObj)
            {
                for (int i = 0; i < numFaders; i++)
                {
                    m_faderTouches.Add(new TileInput());
                    m_faderBackstops.Add(new TileInput());
                    var motorEnable = new FaderMotorEnable(this, i);
                    var position = new FaderPositionOutput(this, i);
                    m_faderMotorEnables.Add(motorEnable);
                    m_faderPositionOutputs.Add(position);
                    var controller = new FaderController(i, motorEnable, position, new FaderBackstopPflControl(this, i));
                    m_faderControllers.Add(controller);
                    faderControllers.Add(controller);
                }
            }

            SetFaderCalibrator(new TileFaderCalibrator(this, faderControllers, true,
                (serial, faders) => (DeviceManager as TileManager)?.StoreFaderCalibrationForTile(serial, faders)));
        }
    }
}
