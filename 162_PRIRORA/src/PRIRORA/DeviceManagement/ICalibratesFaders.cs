namespace PRIRORA.DeviceManagement
{
/// <summary>
/// This interface marks a Consul control that handles the faderTouchDetect ts event and has means to calibrate
/// faders on tiles.  
/// </summary>
public interface ICalibratesFaders
{
   /// <summary>
   /// Command the tile to calibrate all of its faders
   /// </summary>
   /// <param name="longInitialPause">If true, then tile will pause longer before starting calibration.  Else, it will default
   /// to 100 ms as per legacy code.</param>
   void CalibrateFaders(bool longInitialPause = false);
   /// <summary>
   /// Indicates to the control that touch calibration data was successfully recieved.  The control is supposed to notice
   /// inputs after that.
   /// </summary>
   void TouchCalibrationComplete();
   /// <summary>
   /// Called when the tile drops its connection.
   /// </summary>
   void HandleTileDisconnect();
   bool InFaderCalibrationMode
   {
      get;
   }
}
}
