/*
 * Base for helpers that read a device driver's address and signal flows, falling back to
 * Address.FullyMasked and SignalFlows.Neither whenever the driver or its net host is absent.
 * Disposal drops the driver reference, so from then on every derived property reports those
 * fallbacks.
 */
using PRIRORA.IONet;
using System;

namespace PRIRORA.IODevice
{
    public abstract class DeviceDriverPropertyManager : IDisposable
    {
        #region Abstract Class

        protected DeviceDriverPropertyManager(DeviceDriverBase deviceDriver)
        {
            DeviceDriver = deviceDriver;
        }

        #endregion

        #region Properties

        public DeviceDriverBase DeviceDriver { get; private set; }

        public Address DeviceAddress => DeviceDriver?.NetHost?.Address ?? Address.FullyMasked;

        public SignalFlows DeviceSignalFlows => DeviceDriver?.SignalFlows ?? SignalFlows.Neither;

        public bool HostCanTransmitToDevice => DeviceSignalFlows.HasFlag(SignalFlows.Tx);

        public bool HostCanReceiveFromDevice => DeviceSignalFlows.HasFlag(SignalFlows.Rx);

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Simulated override of IDisposable.Dispose()
        /// </summary>
        public void Dispose()
        {
            Dispose(true);            
        }

        protected virtual void Dispose(bool canDisposedManagedResources)
        {
            // Only the disposing path clears the driver; a false argument leaves the reference in
            // place.
            if (!canDisposedManagedResources) return;

            DeviceDriver = null;
        }

        #endregion
    }
}
