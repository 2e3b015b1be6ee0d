using System;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Raised when a driver's name clashes with another DeviceDriverBase.
    /// </summary>
    public class NameClashEventArgs : EventArgs
    {
        #region Constructors

        public NameClashEventArgs(DeviceDriverBase target)
        {
            // The target is fixed at construction; the private setter keeps it read-only for
            // handlers.
            Target = target;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the target DeviceDriverBase whose name has unexpectedly clashed with another DeviceDriverBase. 
        /// </summary>
        public DeviceDriverBase Target { get; private set; }
        #endregion
    }
}
