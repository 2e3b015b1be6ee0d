// Stand-in for the watcher of the console screens' USB HID touch digitizers (a device driver; no digitizer is plugged
// in here). It lists the digitizers it sees, which are none, and so never reports a screen's touch connecting or
// disconnecting.
using System;
using PRIRORA.ScreenConfigurationLib;

namespace PRIRORA.MultiTouchDrivers
{
    /// <summary>A screen's touch digitizer was reconnected (true) or disconnected (false).</summary>
    public delegate void TouchChangedDelegate(ScreenSettings screen, bool isTouchEnabled);

    public static class DigitizerUsbEventWatcher
    {
        public static event TouchChangedDelegate OnTouchChanged;

        /// <summary>Writes the connected USB HID digitizers to the console.</summary>
        public static void ShowConnectedUsbHidDevices()
        {
            Console.WriteLine("USB HID digitizers connected: 0");
        }
    }
}
