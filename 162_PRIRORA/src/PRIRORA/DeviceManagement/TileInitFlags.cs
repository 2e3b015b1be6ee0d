using System;

namespace PRIRORA.DeviceManagement
{
/// <summary>
/// Used to indicated to the particular tile what was done as part of the inititalization
/// procedure.
/// </summary>
[Flags]
public enum TileInitFlags
{
   /// <summary>
   /// Bit flag. Further values must be distinct powers of two so they can be combined.
   /// </summary>
   FaderTouchCalibrationCompleted = 1, /// Indicates proper fader touch sensor cal data was sent down.
}
}
