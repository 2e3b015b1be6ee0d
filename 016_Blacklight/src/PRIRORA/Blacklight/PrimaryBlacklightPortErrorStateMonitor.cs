/*
 * Adds a device-mismatch flag for primary Blacklight ports to the base error monitor.
 * UpdateDeviceErrorState compares the port's detected device type with its configured one,
 * treating a missing configuration as NoDevice. DeviceErrorStateChanged is raised only when the
 * flag actually flips. The flag is recomputed only when UpdateDeviceErrorState is called.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.Blacklight
{
    public class PrimaryBlacklightPortErrorStateMonitor : BlacklightPortErrorStateMonitor
    {
        #region Private Fields
        private bool _deviceErrorState;
        #endregion

        #region EventHandlers
        public event EventHandler DeviceErrorStateChanged;
        #endregion

        #region Constructors
        public PrimaryBlacklightPortErrorStateMonitor(PrimaryBlacklightPortDriver primaryBlacklightPortDriver)
            : base(primaryBlacklightPortDriver)
        {

        }
        #endregion

        #region Private Methods
        protected virtual void OnDeviceErrorStateChanged()
        {
            // The delegate is copied to a local so a concurrent unsubscribe cannot null it between
            // the check and the call.
            EventHandler handler = DeviceErrorStateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Compares the connected device to the expected device.
        /// </summary>
        private void CompareConnectedDeviceToExpectedDevice()
        {
            var blacklightPortDriver = BlacklightPortDriver as PrimaryBlacklightPortDriver;

            // If the monitored driver is not a primary port, the flag is left as it was.
            if (blacklightPortDriver == null)
            {
                return;
            }

            // Example: null configured and NoDevice detected gives no error, while MadiBnc4
            // configured and MadiBnc8 detected gives an error.
            var configuredDeviceType = (BlacklightDeviceType)(blacklightPortDriver.ConfiguredDeviceType.HasValue ? blacklightPortDriver.ConfiguredDeviceType.Value : BlacklightDeviceType.NoDevice);

            if (blacklightPortDriver.DetectedDeviceType == configuredDeviceType)
            {
                DeviceErrorState = false;
                return;
            }

            DeviceErrorState = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Device is in error state when the Blacklight device is not configured to match the device that is connected to it.
        /// </summary>
        public bool DeviceErrorState
        {
            get { return _deviceErrorState; }
            private set
            {
                // An equal value returns early, so the event fires only on a real change.
                if (_deviceErrorState == value) return;
                _deviceErrorState = value;
                OnDeviceErrorStateChanged();
            }
        }
        #endregion

        #region Public Methods
        public void UpdateDeviceErrorState()
        {
            CompareConnectedDeviceToExpectedDevice();
        }
        #endregion
    }
}
